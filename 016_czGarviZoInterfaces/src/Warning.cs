/*
 * Builds and shows a window reporting one module warning. The title is the localized
 * "Warning_title" text plus the module's name. The time and message are shown in orange above the
 * module's help link and a localized close button. Show creates the window, shows it modeless in
 * front of the owner and returns it at once.
 */
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Resources;
using System.Windows.Forms;
using cz.GarviZo.Interfaces.Core;

namespace cz.GarviZo.Interfaces
{
    /// <summary>
    /// Window telling of a module's warning, with the link to its help.
    /// </summary>
    public class Warning : Form
    {
        private Warning(WarningContext context, ResourceManager res, CultureInfo cul)
        {
            Text = res.GetString("Warning_title", cul) + " - " + context.Module.ModuleName;
            ClientSize = new Size(400, 130);
            StartPosition = FormStartPosition.CenterScreen;

            Label message = new Label
            {
                Text = string.Format("{0:G}\n{1}", context.Time, context.Message),
                Location = new Point(8, 8),
                Size = new Size(384, 56),
                ForeColor = Color.DarkOrange
            };
            // The whole text of the LinkLabel is the link.
            LinkLabel help = new LinkLabel
            {
                Text = context.HelpLink,
                Location = new Point(8, 68),
                Size = new Size(384, 20)
            };
            // Passes the link text to Process.Start, so what opens depends on the system's
            // handling of that text.
            help.LinkClicked += (sender, e) => Process.Start(context.HelpLink);
            Button close = new Button { Text = res.GetString("Close", cul), Location = new Point(312, 94), Size = new Size(80, 28) };
            close.Click += (sender, e) => Close();
            Controls.AddRange(new Control[] { message, help, close });
            // Enter presses the close button.
            AcceptButton = close;
        }

        public static Warning Show(Form owner, WarningContext context, ResourceManager res, CultureInfo cul)
        {
            Warning window = new Warning(context, res, cul);
            window.Show(owner);
            return window;
        }
    }
}
