using System;
using System.Collections.Generic;
using cz.GarviZo.Error.Core;
using cz.GarviZo.Error.Core.Configuration;
using cz.GarviZo.Error.Core.DataBags;
using cz.GarviZo.Error.Core.Enums;
using cz.GarviZo.Error.Core.FallbackHandlers;
using cz.GarviZo.Error.Core.Interfaces;
using cz.GarviZo.Error.Core.Tools;

namespace Examples
{
    /// <summary>
    /// Reports an exception and resends saved reports.
    /// ErrorCore &lt;folder&gt;: the report is written to the folder as text (FileSystemConnector).
    /// ErrorCore &lt;folder&gt; &lt;collector url&gt; &lt;license token&gt; [smtp port]: the report goes to the error
    /// collector; a refused one is saved to the folder (binary) or, with an SMTP port and only if saving
    /// fails, mailed through 127.0.0.1; then the saved reports are sent again.
    /// </summary>
    public static class ErrorCore
    {
        public static void Run(string[] args)
        {
            IConnector connector = new FileSystemConnector { PrintFormat = eErrorFormat.PlainText, PathFormat = "{0}/{4:yyyyMMdd}/{5}.txt", PathRoot = args[0] };
            var fallbackHandlers = new List<IFallbackHandler>();
            if (args.Length > 2)
            {
                connector = new RestConnector { Url = args[1], Token = args[2] };
                var processing = eSaveResponse.SoftError | eSaveResponse.HardError | eSaveResponse.InternalError;
                fallbackHandlers.Add(new FileSystemFallback { Priority = 1, ProcessingResponse = processing, PrintFormat = eErrorFormat.Binary, PathFormat = "{0}/{5}", PathRoot = args[0] });
                if (args.Length > 3)
                {
                    MailSenderTool.SmtpServer = "127.0.0.1";
                    MailSenderTool.SmtpPort = int.Parse(args[3]);
                    MailSenderTool.SmtpTimeout = 10000;
                    fallbackHandlers.Add(new EmailFallback { ProcessingResponse = eSaveResponse.HardError, MailSender = "errors@example.test", MailRecipient = "admin@example.test", MailSubject = "Error in {2}", MailFormat = eErrorFormat.PlainText });
                }
            }
            ErrorModuleConfiguration.ManualConfig(1, "Examples", eProductType.GarviZo, connector, fallbackHandlers, () => new ClientAppBag { IDNode = 1, IDClientApp = 1 });

            try
            {
                throw new InvalidOperationException("Example failure");
            }
            catch (Exception ex)
            {
                Console.WriteLine("Reported, hash " + ErrorModule2.ProcessException(ex));
            }

            if (args.Length > 2)
            {
                ErrorResender.ResendAll((bag, status) => Console.WriteLine("Resend {0}: {1}", status,
                    bag == null ? "" : status == eResendErrorStatus.Finished ? "refused (hard error) " + bag.ResponseCounter[eSaveResponse.HardError] + " of " + bag.TotalCount : bag.FullFileName));
            }
        }
    }
}
