using System.Net.Mail;
using System.Text;

namespace cz.ZentaVia.Web.Components
{
    /// <summary>
    /// Sends mail over SMTP to the server named in the system.net/mailSettings/smtp section of the
    /// configuration.
    /// </summary>
    public static class Mailer
    {
        /// <summary>
        /// Sends a message to the recipients, separated by ';' or ','
        /// </summary>
        public static void Send(string sender, string subject, string recipients, string body, bool isHtml, string replyTo)
        {
            using (MailMessage message = new MailMessage())
            {
                message.From = new MailAddress(sender);
                message.To.Add(recipients.Replace(';', ','));
                message.Subject = subject;
                message.Body = body;
                // UTF-8 bodies go out base64 encoded, in lines short enough for SMTP (a report is
                // one long line).
                message.BodyEncoding = Encoding.UTF8;
                message.IsBodyHtml = isHtml;
                if (!string.IsNullOrEmpty(replyTo))
                    message.ReplyToList.Add(replyTo);
                Send(message);
            }
        }

        public static void Send(MailMessage message)
        {
            using (SmtpClient client = new SmtpClient())
            {
                client.Send(message);
            }
        }
    }
}
