/*
 * Windows Forms control that shows one module in the main window. The parameterless constructor
 * lays out the labels at fixed positions. The module constructor fills them in and subscribes to
 * the module's onInfoUpdate, so each update rewrites the state text and colour and shows the first
 * value as the counter. CountValue reads that counter text back.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace cz.GarviZo.Interfaces.Core.Forms
{
    /// <summary>
    /// View of a module in the main window: icon, name, state text in the state colour and the
    /// counter, updated by the module's onInfoUpdate.
    /// </summary>
    public class ModuleContainer : UserControl
    {
        protected PictureBox _icon;
        protected Label _name;
        protected Label _state;
        protected Label _countText;
        protected Label _count;

        public ModuleContainer()
        {
            _icon = new PictureBox { Location = new Point(4, 4), Size = new Size(48, 48), SizeMode = PictureBoxSizeMode.Zoom };
            _name = new Label { Location = new Point(60, 4), AutoSize = true, Font = new Font(Font, FontStyle.Bold) };
            _state = new Label { Location = new Point(60, 22), AutoSize = true, ForeColor = Color.Gray };
            _countText = new Label { Location = new Point(60, 40), AutoSize = true };
            _count = new Label { Location = new Point(220, 40), AutoSize = true };
            Controls.AddRange(new Control[] { _icon, _name, _state, _countText, _count });
            Size = new Size(300, 58);
            BorderStyle = BorderStyle.FixedSingle;
        }

        public ModuleContainer(IModule module, Bitmap icon, string countText) : this()
        {
            _icon.Image = icon;
            _name.Text = module.ModuleName;
            _countText.Text = countText;
            _count.Text = "0";
            // The view listens to the module from here on, and the counter shows "0" until the
            // first update that carries values.
            module.onInfoUpdate += ModuleInfoUpdate;
        }

        /// <summary>
        /// Virtual, so derived views can also show other values from the update.
        /// </summary>
        protected virtual void ModuleInfoUpdate(object sender, InfoUpdateEventArgs e)
        {
            _state.Text = e.StateText;
            _state.ForeColor = e.StateColor;
            // An update without values keeps the previous count. Values {7, "x"} shows "7".
            if (e.Values != null && e.Values.Length > 0)
            {
                _count.Text = Convert.ToString(e.Values[0]);
            }
        }

        public string CountValue
        {
            get { return _count.Text; }
        }
    }
}
