/*
 * Fallback handler that mails the report: it formats the ErrorBag with ExceptionFormatter in
 * MailFormat (HTML unless set otherwise) and hands it to MailSenderTool.Send.
 */
using cz.GarviZo.Error.Core.DataBags;
using cz.GarviZo.Error.Core.Enums;
using cz.GarviZo.Error.Core.Tools;

namespace cz.GarviZo.Error.Core.FallbackHandlers {
    /// <summary>
    /// Sends the report by e-mail through MailSenderTool; a sender, subject or recipient left empty
    /// is taken from MailSenderTool's settings.
    /// </summary>
    public class EmailFallback : IFallbackHandler {
        public uint Priority { get; set; }
        public eSaveResponse ProcessingResponse { get; set; }

        public string MailSender { get; set; }
        public string MailSubject { get; set; }
        public string MailRecipient { get; set; }
        public eErrorFormat MailFormat { get; set; } = eErrorFormat.Html;

        public void ProcessError(ErrorBag errorBag) {
            // The body flag is true for every format except PlainText. This matches FormatError,
            // which gives HTML for Binary too.
            MailSenderTool.Send(
                string.IsNullOrEmpty(MailSender) ? MailSenderTool.MailSender : MailSender,
                string.IsNullOrEmpty(MailSubject) ? MailSenderTool.MailSubject : MailSubject,
                string.IsNullOrEmpty(MailRecipient) ? MailSenderTool.MailRecipient : MailRecipient,
                ExceptionFormatter.FormatError(errorBag, MailFormat),
                MailFormat != eErrorFormat.PlainText);
        }
    }
}
