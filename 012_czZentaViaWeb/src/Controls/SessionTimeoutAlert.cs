/*
 * Registers a client script that alerts the user shortly before the session expires and, depending
 * on TimeoutEvent, then redirects or reloads. The timers use Session.Timeout and start when the
 * page loads, so they count from the time this response was served.
 */
using System;
using System.Security;
using System.Text;
using System.Web.UI;
using cz.ZentaVia.Core.Extensions;
using cz.ZentaVia.Web.Javascript;

namespace cz.ZentaVia.Web.Controls
{
    public class SessionTimeoutAlert : Control
    {
        public int WarningMinutes { get; set; }
        public int TimeZoneOffset { get; set; }
        public bool UseToDateTimeUI { get; set; }
        public string AlertTextFromat { get; set; }
        public eSessionTimeoutEvent TimeoutEvent { get; set; }
        public string ExpiredUrl { get; set; }
        public bool Active { get; set; } = true;

        public SessionTimeoutAlert()
        {
            WarningMinutes = 5;
            TimeZoneOffset = 0;
            UseToDateTimeUI = false;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // The fixed key on JavascriptNS registers the script once per page, so a second
            // instance adds nothing.
            if (Page.ClientScript.IsClientScriptBlockRegistered(typeof(JavascriptNS), "SessionTimeoutAlert") || !Active)
                return;

            int sessionTimeout = Page.Session.Timeout;
            // Expiry time shown in the message: converted by ToUITimeZone when UseToDateTimeUI is
            // set, otherwise shifted by TimeZoneOffset hours.
            DateTime expireTime = DateTime.Now.AddMinutes(sessionTimeout);
            if (UseToDateTimeUI)
                expireTime = expireTime.ToUITimeZone();
            else if (TimeZoneOffset != 0)
                expireTime = expireTime.AddHours(TimeZoneOffset);

            // AlertTextFromat receives {0} warning minutes and {1} expiry time;
            // SecurityElement.Escape then replaces XML special characters, apostrophe included,
            // with entities before the text goes into the quoted script string.
            string str = SecurityElement.Escape(string.Format(AlertTextFromat, WarningMinutes, expireTime));
            // Delays in milliseconds, e.g. a 20-minute timeout with WarningMinutes 5 gives the
            // alert at 900000 and the expiry action at 1200000.
            int warning = (sessionTimeout - WarningMinutes) * 60 * 1000;
            int expired = sessionTimeout * 60 * 1000;

            StringBuilder script = new StringBuilder();
            script.Append(string.Format("setTimeout(function() {{ window.alert('{0}'); }}, {1}); ", str, warning));
            switch (TimeoutEvent)
            {
                case eSessionTimeoutEvent.RedirectToExpiredUrl:
                    {
                        if (string.IsNullOrWhiteSpace(ExpiredUrl))
                            throw new InvalidOperationException("ExpiredUrl is not specified");

                        script.Append(string.Format("setTimeout(function() {{ window.location = '{0}'; }}, {1}); ", ExpiredUrl, expired));
                        break;
                    }
                case eSessionTimeoutEvent.ReloadPage:
                    {
                        script.Append(string.Format("setTimeout(function() {{ window.location.reload(); }}, {0}); ", expired));
                        break;
                    }
                case eSessionTimeoutEvent.Nothing:
                    break;

                default:
                    // Any other enum value throws instead of silently registering only the alert.
                    throw new NotImplementedException("TimeoutEvent: " + TimeoutEvent.ToString());
            }
            Page.ClientScript.RegisterClientScriptBlock(typeof(JavascriptNS), "SessionTimeoutAlert", script.ToString(), true);
        }
    }
}
