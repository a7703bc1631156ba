using System.Web.Mail;

namespace cz.belletix.util
{
	public class eMail
	{
		/// <summary>
		/// Sets the body format to HTML, so the caller must supply an HTML body.
		/// </summary>
		public static MailMessage GetHeader(string to, string subject, string from) {
			MailMessage Mail = new MailMessage();
			Mail.From = from;
			Mail.BodyFormat = MailFormat.Html;
			Mail.Subject = subject;
			Mail.To = to;
			return Mail;
		}

		public static void Send (MailMessage message, string server) {
			// SmtpMail.SmtpServer is static, so this setting applies to every later send in the
			// process.
			SmtpMail.SmtpServer = server;
			SmtpMail.Send (message);
		}

		public static void Send (MailMessage message, string server, string username, string password) {
			// The CDO configuration fields set authenticated sending on port 25; sendusing 2 sends
			// over the network, smtpauthenticate 1 selects basic authentication and smtpusessl
			// encrypts the connection, so the username and password do not travel in clear text.
			message.Fields["http://schemas.microsoft.com/cdo/configuration/smtpserver"] = server;
			message.Fields["http://schemas.microsoft.com/cdo/configuration/smtpserverport"] = 25;
			message.Fields["http://schemas.microsoft.com/cdo/configuration/sendusing"] = 2;
			message.Fields["http://schemas.microsoft.com/cdo/configuration/smtpauthenticate"] = 1;
			message.Fields["http://schemas.microsoft.com/cdo/configuration/smtpusessl"] = true;
			message.Fields["http://schemas.microsoft.com/cdo/configuration/sendusername"] = username; 
			message.Fields["http://schemas.microsoft.com/cdo/configuration/sendpassword"] = password;

			SmtpMail.SmtpServer = server;
			SmtpMail.Send (message);

		}
	}
}
