<%@ Application Language="C#" %>
<%@ Import Namespace="System.Web.Configuration" %>
<%@ Import Namespace="cz.GarviZo.Error.Core" %>
<%@ Import Namespace="cz.GarviZo.Error.Core.Configuration" %>
<%@ Import Namespace="cz.GarviZo.Error.Core.DataBags" %>
<%@ Import Namespace="cz.ZentaVia.Core" %>
<%@ Import Namespace="cz.ZentaVia.Web.AspNet" %>
<script runat="server">
    /// <summary>
    /// Mono's default provider copies only the capabilities of the browser definitions into
    /// Request.Browser and drops their control adapters; this one hands on the whole result, so
    /// the adapters of App_Browsers apply.
    /// </summary>
    class AppBrowsersCapabilitiesProvider : HttpCapabilitiesProvider
    {
        public override HttpBrowserCapabilities GetBrowserCapabilities(HttpRequest request)
        {
            return (HttpBrowserCapabilities)HttpCapabilitiesBase.GetConfigCapabilities("system.web/browserCaps", request);
        }
    }

    void Application_Start(object sender, EventArgs e)
    {
        HttpCapabilitiesBase.BrowserCapabilitiesProvider = new AppBrowsersCapabilitiesProvider();

        // Language files of lng/: English loaded now (and the fall back for unknown codes), Czech
        // on first use.
        LocalizationLibrary.Initialize(Server.MapPath("~/lng"));
        LocalizationLibrary.AddContext("en-US", Server.MapPath("~/lng/english.en-US.xml"));
        LocalizationLibrary.AddLanguage("cs-CZ", "czech.cs-CZ.xml");
        LocalizationLibrary.FallbackLngCode = "en-US";
        LocalizationLibrary.InitializeFileSystemWatcher();

        // 002 error reporting: section GarviZo/ErrorModule; a 404 goes to NotFound.aspx unreported,
        // any other exception is reported and the user sent to Sorry.aspx.
        ErrorModuleConfiguration.FromAppConfig();
        ErrorHttpModule.AddHttpExceptionHandler(404, (context, ex) => HttpExceptionHandlerResult.Success("~/NotFound.aspx", false));
        ErrorHttpModule.GlobalExceptionHandler = (context, ex) => HttpExceptionHandlerResult.Success("~/Sorry.aspx", true);

        // 012 server-side view state for the pages that opt in (ISessionViewStateEnabled), compressed,
        // the last 20 states of a session; display time zone of 011 (SessionTimeoutAlert's expiry time).
        ServerSideViewStateProvider.Configure(true, true, 20, eServerSideViewStateMode.OptIn);
        TimeZoneDateTimeConverter.TimeZoneProvider = new TimeZoneDateTimeProvider("Europe/Prague");
    }

    void Application_End(object sender, EventArgs e)
    {
        LocalizationLibrary.DisposeFileSystemWatcher();
    }
</script>
