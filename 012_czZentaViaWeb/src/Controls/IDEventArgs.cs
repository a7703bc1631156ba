using System;

namespace cz.ZentaVia.Web.Controls
{
    /// <summary>
    /// Handler of an event carrying the ID of the selected item
    /// </summary>
    public delegate void IDEventHandler(object sender, IDEventArgs e);

    /// <summary>
    /// ID of the selected item, -1 when none is selected
    /// </summary>
    public class IDEventArgs : EventArgs
    {
        public int ID { get; private set; }

        public IDEventArgs(int id)
        {
            ID = id;
        }
    }
}
