/*
 * Sends an HTML message through the mail helper to a local SMTP server on a free port and checks
 * that its subject and content type arrive.
 */
using System.Web.Mail;
using Backend.Tests.Support;
using cz.belletix.util;
using Xunit;

namespace Backend.Tests.Util015
{
    public class eMailTests
    {
        [Fact]
        public void SendsAnHtmlMessageToTheSmtpServer()
        {
            using (var smtp = new SmtpServer())
            {
                MailMessage message = eMail.GetHeader("guest@example.test", "Booking 42", "desk@example.test");
                message.Body = "<p>Your booking is confirmed.</p>";
                // The CDO field carries the server's port, because Send is given only the host.
                message.Fields["http://schemas.microsoft.com/cdo/configuration/smtpserverport"] = smtp.Port;

                eMail.Send(message, smtp.Host);

                // Waits up to the default ten seconds and requires exactly one message.
                var received = Assert.Single(smtp.WaitForMessages(1));
                Assert.Contains("Subject: Booking 42", received);
                Assert.Contains("text/html", received);
            }
        }
    }
}
