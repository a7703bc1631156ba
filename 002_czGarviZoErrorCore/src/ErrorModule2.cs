/*
 * Builds an error report from an exception and sends it through the configured connector, or only
 * by mail when configuration asks for that. Every public overload funnels into
 * ProcessErrorInternal, with the HTTP context and client data either supplied or left null to be
 * resolved. The report gets a context description, client and node identifiers, module, app
 * settings and an MD5-based hash, whose Base32 text is returned. A failure at any step is reported
 * by mail, and if mailing fails too, it is written to the Windows Application event log.
 */
using System;
using System.Linq;
using System.Text;
using cz.GarviZo.Error.Core.Configuration;
using System.Runtime.CompilerServices;
using cz.GarviZo.Error.Core.DataBags;
using cz.ZentaVia.Core.Net;
using System.Web;
using cz.GarviZo.Error.Core.Contexts;
using System.Diagnostics;
using cz.GarviZo.Error.Core.Providers;
using cz.ZentaVia.Core;
using cz.GarviZo.Error.Core.Interfaces;
using cz.GarviZo.Error.Core.Tools;

namespace cz.GarviZo.Error.Core
{
    public static class ErrorModule2
    {
        /// <summary>
        /// Process exception and send it to root.
        /// Auto saves context.
        /// Returns error hash, null for white-listed exceptions or on failure before the hash is computed
        /// </summary>
        public static string ProcessError(Exception ex, HttpContext context, [CallerMemberName] string callerMemberName = null)
        {
            return ProcessErrorInternal(ex, context, null, callerMemberName);
        }

        /// <summary>
        /// Process exception and send it to root.
        /// Auto saves context.
        /// Returns error hash, null for white-listed exceptions or on failure before the hash is computed
        /// </summary>
        public static string ProcessError(Exception ex, HttpContext context, ClientAppBag clientBag, [CallerMemberName] string callerMemberName = null)
        {
            return ProcessErrorInternal(ex, context, clientBag, callerMemberName);
        }

        
        /// <summary>
        /// Process exception and send it to root, context is null.
        /// Returns error hash, null for white-listed exceptions or on failure before the hash is computed
        /// </summary>
        public static string ProcessException(Exception ex, [CallerMemberName] string callerMemberName = null)
        {            
            return ProcessErrorInternal(ex, null, null, callerMemberName);
        }

        /// <summary>
        /// Process exception and send it to root, context is null
        /// Returns error hash, null for white-listed exceptions or on failure before the hash is computed
        /// </summary>
        public static string ProcessException(Exception ex, ClientAppBag clientBag, [CallerMemberName] string callerMemberName = null)
        {
            return ProcessErrorInternal(ex, null, clientBag, callerMemberName);
        }

        private static string ProcessErrorInternal(Exception ex, HttpContext context, ClientAppBag clientData, string callerMemberName)
        {
            ErrorBag bag = null;
            var detail = new Detail();
            string errorHash = null;

            try
            {
                // The throw lands in the catch below, so a null exception ends in the fallback
                // mail and the method returns null.
                if (ex == null)
                {
                    throw new ArgumentNullException("ex cannot be null");
                }

                ErrorModuleConfiguration conf = ErrorModuleConfiguration.Instance;

                // Whitelisted exceptions return null before any report is built or sent.
                if (Utils.HasAnyExceptionOfType(ex, conf.WhiteListedExceptions))
                {
                    return null;
                }

                if (context != null)
                {
                    detail.Context = WebContext.FromHttpContext(context);
                    detail.RequestIP = WebRequestClientIPProvider.GetIPUInt32(context);
                }
                else
                {
                    // Without an HTTP context, the report is described as a console context named
                    // after the current AppDomain.
                    detail.Context = new WinConsoleContext { ContextType = Enums.eContextType.WinConsole, AppDomain = AppDomain.CurrentDomain.FriendlyName };
                }

                // Client data comes from the caller, else from getClientAppData; a null there
                // raises ArgumentException into the catch, so only the fallback mail goes out.
                if (clientData == null)
                {
                    clientData = getClientAppData(conf.GetClientDataFunc, context)
                                    ?? throw new ArgumentException($"Missing clientData");
                }

                detail.IDClusterClientApp = clientData.IDClientApp;

                bag = ErrorBag.FromExceptionDataBag(detail, ex, clientData.TimeZoneOffset, callerMemberName);
                bag.IDClusterNode = clientData.IDNode;
                bag.AppType = conf.AppType;
                bag.ProductType = conf.ProductType;
                bag.Module = ModuleProvider.getModule(ex, context);
                bag.AppName = conf.AppName;
                // Reads ErrorData[0], so a report with no error data throws here and ends in the
                // fallback path with a null result.
                bag.ErrorHash = HashProvider.GetErrorHashMD5(bag, bag.ErrorData[0]);

                // From here on errorHash is set, so a later failure in mailing or saving still
                // returns it after the fallback mail.
                errorHash = Base32.Encode(bag.ErrorHash, false, System.IO.Compression.CompressionLevel.NoCompression);

                // In mail-only mode the connector is never called; the formatted report is mailed
                // with attachments and the hash is returned.
                if (conf.MailOnly)
                {
                    MailSenderTool.Send(ExceptionFormatter.FormatError(bag, null), withAttachments: true);
                    return errorHash;
                }

                // Whatever the connector answers, that response goes to SavingErrorHandler
                // together with the bag.
                var resp = conf.Connector.Save(bag);
                SavingErrorHandler.ProcessSavingResponse(resp, bag);
            }
            catch (Exception sendEx)
            {
                StringBuilder errorMsg = new StringBuilder();
                errorMsg.Append("An error occured during sending or formatting error message\n");
                errorMsg.Append("\nException:\n");
                errorMsg.Append(sendEx);
                errorMsg.Append("\n\nInitial exception:\n");
                errorMsg.Append(ex);

                // The fallback mail carries both the failure and the original exception;
                // clientData may still be null here if resolving it failed.
                try
                {
                    MailSenderTool.Send(errorMsg.ToString(), withAttachments: true, clientDataBag: clientData);
                }
                catch (Exception sendMailEx)
                {
                    // Last resort when mail fails: one Error entry in the Application log, holding
                    // the mail failure and the full message above.
                    using (EventLog evLog = new System.Diagnostics.EventLog("Application"))
                    {
                        evLog.Source = "Application";

                        string eventLogText = "Could not send email, reason:\n " + sendMailEx.ToString() + " \n\nInitial exception: " + errorMsg.ToString() + " ";

                        evLog.WriteEntry(eventLogText, EventLogEntryType.Error);
                    }
                }
            }

            return errorHash;
        }

        /// <summary>
        /// Uses the given context, else HttpContext.Current. With no context, the configured
        /// function is called. Otherwise a current handler implementing
        /// IErrorModuleClientDataProvider supplies the data, and the configured function is called
        /// only when it does not.
        /// </summary>
        private static ClientAppBag getClientAppData(Func<ClientAppBag> getClientDataFunc, HttpContext cntx)
        {
            if (cntx == null)
            {
                cntx = HttpContext.Current;
            }

            if (cntx == null)
            {
                return getClientDataFunc.Invoke();
            }

            var currentHandler = cntx.CurrentHandler;
            if (currentHandler is ErrorHttpModule)
            {
                currentHandler = cntx.PreviousHandler;
            }

            var clientDataProvider = currentHandler as IErrorModuleClientDataProvider;
            if (clientDataProvider != null)
            {
                return clientDataProvider.getClientAppData();
            }

            return getClientDataFunc.Invoke();
        }
    }
}
