/*
 * Three HTTP modules, each with a configuration section handler. One mails the text of each
 * unhandled application error, one redirects plain http requests to https unless an exclude rule
 * refuses the address, and one rewrites request paths by regular expression. ErrorMailer and
 * httpsForwarder read their section on every event, while UrlRewriter reads its section once, in a
 * static constructor, and stays inactive when the section is missing. Each handler's Create fills
 * and returns the handler instance itself.
 */
using System;
using System.Web;
using System.Configuration;
using System.Xml;

namespace cz.GarviZo.HTTPModules
{
    /// <summary>
    /// Sends the text of every unhandled application error to the address set in the
    /// ZentaVia/ErrorMailer config section.
    /// </summary>
    public class ErrorMailer : System.Web.IHttpModule
    {
        public void Init(HttpApplication context)
        {
            if (context == null) throw new ArgumentNullException("context");
            context.Error += new EventHandler(onError);
        }

        private void onError(object sender, EventArgs e)
        {
            HttpApplication app = sender as HttpApplication;
            if (app == null) return;

            // The section is looked up for each error, so when it is not configured no mail is
            // sent.
            ErrorMailerConfig config = (ErrorMailerConfig)ConfigurationManager.GetSection("ZentaVia/ErrorMailer");
            if (config == null) return;

            Exception ex = app.Server.GetLastError();
            string subject = config.DefaultSubject;

            // Recipient, subject and sender come from the section; the mail helper builds the
            // header, then sends the message through the configured SMTP server with the
            // configured credentials.
            System.Web.Mail.MailMessage mail = belletix.util.eMail.GetHeader(config.SendTo,subject,config.SendFrom);
            // The body is the whole exception text, including the stack trace and inner
            // exceptions, with the CRLF line ends SMTP needs (a bare LF on Unix).
            mail.Body = ex.ToString().Replace(Environment.NewLine, "\r\n");
            belletix.util.eMail.Send(mail, config.SmtpServer, config.UserName, config.Password);
        }

        public void Dispose()
        {
        }
    }

    public class ErrorMailerConfig : IConfigurationSectionHandler
    {
        public string SmtpServer;
        public string UserName;
        public string Password;
        public string SendTo;
        public string SendFrom;
        public string DefaultSubject;

        /// <summary>
        /// Every listed attribute must be present on the section element: for a missing one the
        /// indexer returns null and the Value read throws. A null section returns the handler with
        /// all fields null.
        /// </summary>
        public Object Create(Object parent, Object configContext, XmlNode section)
        {
            if (section == null) return this;

            this.SmtpServer = section.Attributes["smtp"].Value;
            this.UserName = section.Attributes["username"].Value;
            this.Password = section.Attributes["password"].Value;
            this.SendTo = section.Attributes["sendto"].Value;
            this.SendFrom = section.Attributes["sender"].Value;
            this.DefaultSubject = section.Attributes["defaultsubject"].Value;
            return this;
        }
    }

    public class httpsForwarder : System.Web.IHttpModule
    {
        public void Init(HttpApplication context)
        {
            if (context == null) throw new ArgumentNullException("context");
            context.BeginRequest += new EventHandler(BeginRequest);
        }

        private void BeginRequest(object source, EventArgs e)
        {
            HttpApplication app = (HttpApplication)source;
            HttpContext context = app.Context;
            string absoluteUri = context.Request.Url.AbsoluteUri;

            if (!absoluteUri.ToLower().StartsWith("http://")) return;

            httpsForwarderConfig config = (httpsForwarderConfig)ConfigurationManager.GetSection("ZentaVia/httpsForwarder");
            // A missing section means no exclusions, so every http request is redirected.
            if (config != null && config.RefuseURL(absoluteUri)) return;

            app.CompleteRequest();
            context.Response.Redirect("https://" + absoluteUri.Substring(7));
        }

        public void Dispose()
        {
        }
    }

    public class httpsForwarderConfig : IConfigurationSectionHandler
    {
        private XmlNodeList _exclude;

        public Object Create(Object parent, Object configContext, XmlNode section)
        {
            if (section == null) return this;
            _exclude = section.SelectNodes("exclude");
            // An empty exclude list is stored as null, so RefuseURL takes its quick path.
            if ((_exclude != null) && (_exclude.Count <= 0)) _exclude = null;
            return this;
        }

        /// <summary>
        /// The first exclude node whose url pattern matches decides. With no child nodes the
        /// address is refused; with children, a child whose text also matches lets it be
        /// redirected, and otherwise it is refused. An exclude for "/api/" with a child matching
        /// "/api/login" still redirects the login page but no other api address.
        /// </summary>
        public bool RefuseURL(string url)
        {
            if (_exclude == null) return false;

            foreach (XmlNode node in _exclude)
                if (System.Text.RegularExpressions.Regex.IsMatch(url, node.Attributes["url"].Value, System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline))
                {
                    if (node.ChildNodes.Count <= 0) return true;
                    for (int i = 0; i < node.ChildNodes.Count; i++)
                        if (System.Text.RegularExpressions.Regex.IsMatch(url, node.ChildNodes[i].InnerText, System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline))
                            return false;
                    return true;
                }
            
            return false;
        }
    }

    /// <summary>
    /// Rewrites the app-relative path of each request to a target built from the first matching
    /// pattern in the ZentaVia/UrlRewriter section.
    /// </summary>
    public class UrlRewriter : IHttpModule {
        private static UrlRewriterConfig _config;
        
        static UrlRewriter() {
            _config = (UrlRewriterConfig)ConfigurationManager.GetSection("ZentaVia/UrlRewriter");
        }

        public void Init(HttpApplication context) {
            // With no section this module never subscribes to requests.
            if (_config == null) return;
            if (context == null) throw new ArgumentNullException("context");
            context.BeginRequest += new EventHandler(BeginRequest);
        }

        private void BeginRequest(object source, EventArgs e) {
            try {
                HttpApplication app = (HttpApplication)source;
                HttpContext context = app.Context;
                string appPath = context.Request.Url.PathAndQuery;
                int paramPos = appPath.IndexOf('?');
                // The query is cut off and the path made app-relative, with its leading "~" and
                // "/" trimmed: in an application at "/app", "/app/news/5?x=1" becomes "news/5".
                appPath = VirtualPathUtility.ToAppRelative(paramPos < 0 ? appPath : appPath.Substring(0, paramPos)).TrimStart('/', '~');

                string targetUrl = _config.getUrl(appPath);
                if (string.IsNullOrEmpty(targetUrl)) return;
                // The target is app-relative like the matched path (also when a rule writes it
                // without "~/", and when nothing matched). The false argument keeps the
                // client file path, so relative links in the page still resolve against the
                // requested address.
                context.RewritePath(targetUrl.StartsWith("~") ? targetUrl : "~/" + targetUrl, false);
            }
            catch (Exception ex) {
                // Any failure, such as a bad pattern or a missing attribute, is rethrown wrapped,
                // with the original as the inner exception.
                throw new ApplicationException("UrlRewriter error", ex);
            }
        }

        public void Dispose()
        {
        }
    }

    public class UrlRewriterConfig : IConfigurationSectionHandler {
        private XmlNode _section;

        public Object Create(Object parent, Object configContext, XmlNode section) {
            if (section == null) return this;
            _section = section;
            return this;
        }

        /// <summary>
        /// Child nodes are tried in document order, and each needs "url" and "target" attributes.
        /// For the first pattern that matches, every match is replaced by the target, which may use
        /// groups: pattern "^news/(\d+)$" with target "news.aspx?id=$1" turns "news/5" into
        /// "news.aspx?id=5". Without a match the path is returned as given.
        /// </summary>
        public string getUrl(string sourceUrl) {
            if (_section == null) return null;

            System.Text.RegularExpressions.Regex rx = null;
            foreach (XmlNode node in _section.ChildNodes) {
                string s = node.Attributes["url"].Value;
                rx = new System.Text.RegularExpressions.Regex(s, System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline);
                if (rx.IsMatch(sourceUrl)) return rx.Replace(sourceUrl, node.Attributes["target"].Value);
            }

            return sourceUrl;
        }
    }
}
