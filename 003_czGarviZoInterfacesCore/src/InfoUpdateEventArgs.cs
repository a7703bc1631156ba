using System;
using System.Drawing;

namespace cz.GarviZo.Interfaces.Core
{
    /// <summary>
    /// New state of a module for its view: state text and colour and the module's values, the
    /// first of them is the counter shown.
    /// </summary>
    public class InfoUpdateEventArgs : EventArgs
    {
        public eModuleState State { get; private set; }

        public string StateText { get; private set; }

        public Color StateColor { get; private set; }

        public object[] Values { get; private set; }

        public InfoUpdateEventArgs(eModuleState state, string stateText, Color stateColor, params object[] values)
        {
            State = state;
            StateText = stateText;
            StateColor = stateColor;
            Values = values;
        }
    }
}
