using System.Net.Mail;

namespace cz.ZentaVia.Web.Components
{
    /// <summary>
    /// Mail sending client
    /// </summary>
    internal interface IMailerClient
    {
        /// <summary>
        /// Sends the given mail message
        /// </summary>
        /// <param name="message">Message to send</param>
        void Send(MailMessage message);
    }
}
