/*
 * Builds and shows a window reporting one module error. The title is the localized "Error_title"
 * text plus the module's name. Below it are the time and message in red, the full exception text
 * in a read-only scrolling box, and a localized close button. Show creates the window, shows it
 * modeless in front of the owner and returns it at once.
 */
using System.Drawing;
using System.Globalization;
using System.Resources;
using System.Windows.Forms;
using cz.GarviZo.Interfaces.Core;

namespace cz.GarviZo.Interfaces
{
    /// <summary>
    /// Window telling of a module's error: the module, the message and the exception.
    /// </summary>
    public class Error : Form
    {
        private Error(ErrorContext context, ResourceManager res, CultureInfo cul)
        {
            Text = res.GetString("Error_title", cul) + " - " + context.Module.ModuleName;
            ClientSize = new Size(480, 260);
            StartPosition = FormStartPosition.CenterScreen;

            // Time on the first line and message on the second; the label's 40 pixel height fits
            // about two lines.
            Label message = new Label
            {
                Text = string.Format("{0:G}\n{1}", context.Time, context.Message),
                Location = new Point(8, 8),
                Size = new Size(464, 40),
                ForeColor = Color.DarkRed
            };
            // Exception.ToString gives the type, message, stack trace and inner exceptions; it is
            // left empty when no exception came.
            TextBox details = new TextBox
            {
                Text = context.Exception == null ? string.Empty : context.Exception.ToString(),
                Location = new Point(8, 52),
                Size = new Size(464, 164),
                Multiline = true,
                ReadOnly = true,
                ScrollBars = ScrollBars.Both
            };
            Button close = new Button { Text = res.GetString("Close", cul), Location = new Point(392, 224), Size = new Size(80, 28) };
            close.Click += (sender, e) => Close();
            Controls.AddRange(new Control[] { message, details, close });
            // Enter presses the close button.
            AcceptButton = close;
        }

        public static Error Show(Form owner, ErrorContext context, ResourceManager res, CultureInfo cul)
        {
            Error window = new Error(context, res, cul);
            window.Show(owner);
            return window;
        }
    }
}
