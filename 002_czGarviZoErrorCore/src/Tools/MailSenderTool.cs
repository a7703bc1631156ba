/*
 * Sends error mails using sender, subject, recipient and SMTP settings kept in static properties.
 * Both public Send overloads build a MailMessage with BuildMessage and pass it to the private
 * Send. That method uses either a mailer type loaded by reflection or a new SmtpClient per message
 * under a lock. The subject is a format string filled from the configured product type, app type
 * and app name, with client node data appended, so ErrorModuleConfiguration must be initialized
 * before any mail is built.
 */
using System;
using System.Net;
using System.Net.Mail;
using System.Reflection;
using cz.GarviZo.Error.Core.Configuration;
using cz.GarviZo.Error.Core.DataBags;

namespace cz.GarviZo.Error.Core.Tools
{
    public static class MailSenderTool
    {
        /// <summary>
        /// Lock object that makes SMTP sends from different threads run one at a time.
        /// </summary>
        static object _syncRoot = new object();

        /// <summary>
        /// Indicates whether the mail should be sent by the ZentaVia's legacy mailer or by System.Net.Mail.SmtpClient implementation
        /// </summary>
        public static bool UseLegacyMailer { get; set; }

        public static string MailSender { get; set; }
        public static string MailSubject { get; set; }
        public static string MailRecipient { get; set; }

        public static string SmtpServer { get; set; }
        public static int SmtpPort { get; set; }
        public static string SmtpUser { get; set; }
        public static string SmtpPassword { get; set; }
        /// <summary>
        /// Passed straight to SmtpClient.Timeout, which counts in milliseconds.
        /// </summary>
        public static int SmtpTimeout { get; set; }
        public static bool EnableSsl { get; set; }
        
        /// <summary>
        /// Uses the static sender, subject and recipient; the message, including any attachment, is
        /// disposed after sending.
        /// </summary>
        public static void Send(string body, bool isHtml = true, string replyTo = null, ClientAppBag clientDataBag=null, bool withAttachments = false)
        {
            using (var mailMessage = BuildMessage(MailSender, MailSubject, MailRecipient, body, isHtml, replyTo, clientDataBag))
            {
                if (withAttachments)
                {
                    // The report also goes as a file, kept whole whatever the mail client shows of the body.
                    mailMessage.Attachments.Add(Attachment.CreateAttachmentFromString(body, isHtml ? "error.html" : "error.txt"));
                }
                Send(mailMessage);
            }
        }

        public static void Send(string sender, string subject, string recipients, string body, bool isHtml, string replyTo = null, ClientAppBag clientData=null)
        {
            using (var mailMessage = BuildMessage(sender, subject, recipients, body, isHtml, replyTo, clientData))
            {
                Send(mailMessage);
            }
        }

        private static void Send(MailMessage message)
        {
            if (UseLegacyMailer)
            {
                SendLegacy(message);
            }
            else
            {
                lock (_syncRoot)
                {
                    // A new client is created per message and disposed after the send; credentials
                    // always come from SmtpUser and SmtpPassword instead of the default
                    // credentials.
                    using (var client = new SmtpClient(SmtpServer, SmtpPort))
                    {
                        client.EnableSsl = EnableSsl;
                        client.Timeout = SmtpTimeout;
                        client.UseDefaultCredentials = false;
                        client.Credentials = new NetworkCredential(SmtpUser, SmtpPassword);

                        client.Send(message);
                    }
                }
            }
        }

        private static void SendLegacy(MailMessage message)
        {
            // The type is looked up by assembly-qualified name at runtime, so its assembly need
            // not be referenced at compile time; when it cannot be loaded, an ApplicationException
            // is thrown.
            var mailerType = Type.GetType("cz.ZentaVia.Web.Components.Mailer, cz.ZentaVia.Web");
            if (mailerType == null)
            {
                throw new ApplicationException("Legacy mailer is not referenced");
            }

            // Requires a public static Send overload that takes exactly one MailMessage.
            var sendMethod = mailerType.GetMethod("Send", BindingFlags.Static | BindingFlags.Public, null,
                new[] {typeof (MailMessage)}, null);

            sendMethod.Invoke(null, new object[] { message });
        }

        private static MailMessage BuildMessage(string sender, string subject, string recipients, string body, bool isHtml, string replyTo = null, ClientAppBag clientData = null)
        {
            // Subject placeholders are {0} product type, {1} app type and {2} app name; "Error {2}
            // ({1})" with app name Shop and app type 3 gives "Error Shop (3)".
            var mailMessage = new MailMessage
            {
                From = new MailAddress(sender),
                Subject = string.Format(subject, ErrorModuleConfiguration.Instance.ProductType,
                                                 ErrorModuleConfiguration.Instance.AppType,
                                                 ErrorModuleConfiguration.Instance.AppName)
            };

            mailMessage.Subject += FormatClientData(clientData);

            // Splitting happens only when a ';' appears after the first character, with empty
            // parts dropped, so "a@x;b@x;" adds two addresses; otherwise the whole string is added
            // as given.
            if (recipients.IndexOf(';') > 0)
            {
                var addresses = recipients.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < addresses.Length; i++)
                {
                    mailMessage.To.Add(addresses[i]);
                }
            }
            else
            {
                mailMessage.To.Add(recipients);
            }

            mailMessage.Body = body;
            mailMessage.IsBodyHtml = isHtml;

            if (!string.IsNullOrEmpty(replyTo))
            {
                mailMessage.ReplyToList.Add(replyTo);
            } 
            
            return mailMessage;
        }

        private static string FormatClientData(ClientAppBag data)
        {
            string str = string.Empty;
            if (data == null)
            {
                // Falls back to the configured delegate when no data was passed; a null delegate
                // leaves data null and the suffix empty.
                data = ErrorModuleConfiguration.Instance.GetClientDataFunc?.Invoke();
            }

            if (data == null)
            {
                return str;
            }

            // Ids of zero or below are left out, so IDNode 5 with IDClientApp 0 gives " IDNode:
            // 5".
            if (data.IDNode > 0)
            {
                str += string.Format(" IDNode: {0}", data.IDNode);
            }

            if (data.IDClientApp > 0)
            {
                str += string.Format(" IDClientApp: {0}", data.IDClientApp);
            }
            return str;
        }
    }
}
