/*
 * Shows a small fixed-size window whose bottom panel holds a title and a localized hint, with one
 * context menu shared by the form and that panel. All menu and hint texts come from the
 * ResourceManager and culture given to the constructor. The host calls AddModuleToCntxMenu once
 * per module. Each module entry keeps only the module's index, and every click or menu opening
 * looks the module up again through AppClass.Instance.getModule. DockWindow moves the window to
 * the corner of the screen, and closing the window raises ApplicationClose.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Resources;
using System.Text;
using System.Windows.Forms;
using cz.GarviZo.Interfaces.Core;

namespace cz.GarviZo.Interfaces
{
    /// <summary>
    /// Main window: the module views above a bottom panel, and a context menu with an entry per
    /// module.
    /// </summary>
    public class MainWnd : Form
    {
        private ResourceManager _res;
        private CultureInfo _cul;
        private ContextMenuStrip _cntxMenu;

        /// <summary>
        /// Raised when the window has closed; the application then ends its modules.
        /// </summary>
        public event EventHandler ApplicationClose;

        public MainWnd(ResourceManager res, CultureInfo cul)
        {
            _res = res;
            _cul = cul;

            Text = "Interface Manager";
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            // Manual placement keeps the Location set by DockWindow, so Windows does not choose a
            // position of its own.
            StartPosition = FormStartPosition.Manual;
            ClientSize = new Size(308, 63);

            Panel bottom = new Panel { Dock = DockStyle.Bottom, Height = 59 };
            Label title = new Label { Text = "Interface Manager", AutoSize = true, Location = new Point(8, 8), Font = new Font(Font, FontStyle.Bold) };
            Label hint = new Label { Text = _res.GetString("Menu_hint", _cul), AutoSize = true, Location = new Point(8, 30) };
            bottom.Controls.Add(title);
            bottom.Controls.Add(hint);
            Controls.Add(bottom);

            _cntxMenu = new ContextMenuStrip();
            ToolStripMenuItem exit = new ToolStripMenuItem(_res.GetString("Exit", _cul));
            exit.Click += (sender, e) => Close();
            // The menu starts with only a separator and Exit. Module entries inserted at indexes
            // 0, 1, 2 in turn therefore land above the separator, in host order.
            _cntxMenu.Items.Add(new ToolStripSeparator());
            _cntxMenu.Items.Add(exit);
            ContextMenuStrip = _cntxMenu;
            // The 59-pixel panel covers almost all of the 63-pixel client area, so right clicks
            // mostly hit the panel, and it gets the same menu.
            bottom.ContextMenuStrip = _cntxMenu;
        }

        /// <summary>
        /// Places the window at the bottom right corner of the screen's working area.
        /// </summary>
        public void DockWindow()
        {
            Rectangle area = Screen.PrimaryScreen.WorkingArea;
            // Width and Height are the outer size of the form, so the frame itself touches the
            // right and bottom edges of the working area, just above a bottom taskbar.
            Location = new Point(area.Right - Width, area.Bottom - Height);
        }

        /// <summary>
        /// Adds the module's entry: its state, start and stop, and the module's own operations.
        /// The index is the module's position at the host.
        /// </summary>
        public void AddModuleToCntxMenu(IModule module, int index)
        {
            // Tag stores the host index instead of the module. The handlers below resolve it
            // through GetModule each time they run.
            ToolStripMenuItem item = new ToolStripMenuItem(module.ModuleName) { Tag = index };
            ToolStripMenuItem state = new ToolStripMenuItem(_res.GetString("Module_state", _cul));
            ToolStripMenuItem start = new ToolStripMenuItem(_res.GetString("Start", _cul));
            ToolStripMenuItem stop = new ToolStripMenuItem(_res.GetString("Stop", _cul));
            state.Click += (sender, e) => ShowModuleState(GetModule(item));
            start.Click += (sender, e) => GetModule(item).Start();
            stop.Click += (sender, e) => GetModule(item).Stop();
            item.DropDownItems.Add(state);
            item.DropDownItems.Add(start);
            item.DropDownItems.Add(stop);

            // A null or empty list adds neither the separator nor any operation items.
            List<ModuleExtOperation> operations = module.GetExtOperations();
            if (operations != null && operations.Count > 0)
            {
                item.DropDownItems.Add(new ToolStripSeparator());
                foreach (ModuleExtOperation operation in operations)
                {
                    item.DropDownItems.Add(operation.Name, null, operation.Operation);
                }
            }

            // start only for a module that does not run, stop only for one that does
            item.DropDownOpening += (sender, e) =>
            {
                eModuleState moduleState = GetModule(item).State;
                // Running, Working and Busy count as running. Every other state enables Start and
                // disables Stop.
                bool running = moduleState == eModuleState.Running || moduleState == eModuleState.Working || moduleState == eModuleState.Busy;
                start.Enabled = !running;
                stop.Enabled = running;
            };

            // The index is also the menu position, so it must not exceed the current item count
            // when inserted.
            _cntxMenu.Items.Insert(index, item);
        }

        private IModule GetModule(ToolStripMenuItem item)
        {
            // The cast relies on the int Tag set in AddModuleToCntxMenu.
            return AppClass.Instance.getModule((int)item.Tag);
        }

        private void ShowModuleState(IModule module)
        {
            StringBuilder text = new StringBuilder();
            foreach (KeyValuePair<string, object> value in module.getModuleState())
            {
                // Each state entry becomes one "Key: Value" line of the message box.
                text.AppendFormat("{0}: {1}", value.Key, value.Value).AppendLine();
            }
            MessageBox.Show(this, text.ToString(), module.ModuleName + " - " + _res.GetString("Module_state", _cul));
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);
            // Raised after the base handling, so FormClosed subscribers run before the application
            // ends its modules.
            ApplicationClose?.Invoke(this, EventArgs.Empty);
        }
    }
}
