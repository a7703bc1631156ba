/*
 * Requests pages of the running example app and checks the HTTPS forwarder's redirect, the URL
 * rewriter's target page and form action, and the HTML written by the control adapters.
 */
using Xunit;

namespace Backend.Tests.Web
{
    /// <summary>
    /// 001 httpsForwarder and UrlRewriter, 001 Form with 012's control adapters
    /// (examples/web/App_Browsers) as the pages render them.
    /// </summary>
    [Collection("WebHost")]
    public class ModuleTests
    {
        [Fact]
        public void HttpsForwarderRedirectsOnlyWhatItsExcludeReAllows()
        {
            var secure = WebHost.Get("secure/account.aspx");
            Assert.Equal(302, secure.Status);
            // The redirect keeps host, port and path and changes only the scheme.
            Assert.Equal("https://127.0.0.1:8080/secure/account.aspx", secure.Location);

            // Default.aspx gets no redirect, so the forwarder acts only on matching paths.
            Assert.Equal(200, WebHost.Get("Default.aspx").Status);
        }

        [Fact]
        public void UrlRewriterServesTargetAndFormPostsBackToRequestedUrl()
        {
            var room = WebHost.Get("rooms/5");
            Assert.Equal(200, room.Status);
            Assert.Contains("Room 5", room.Body);
            // The form posts to the requested /rooms/5, not to the rewritten target, so a
            // post-back passes through the rewriter again.
            Assert.Contains("action=\"/rooms/5\"", room.Body);
        }

        [Fact]
        public void ControlAdaptersRender()
        {
            string page = WebHost.Get("Default.aspx").Body;
            Assert.Contains("<form name=\"frmMain\" method=\"post\" action=\"/Default.aspx\" id=\"frmMain\">", page);
            // "#" of ImageAdapter: a path in the page theme's folder
            Assert.Contains("src=\"/App_Themes/Example/blank.gif\"", page);
            // The background image resolves against the site root, unlike the theme path of the
            // img.
            Assert.Contains("style=\"background-image:url(/blank.gif);\"", page);
            // The textarea's content is HTML-encoded, so markup typed into it shows as text.
            Assert.Contains("id=\"tbNote\">&lt;b&gt;not bold&lt;/b&gt;</textarea>", page);
            Assert.Contains("&quot;/Default.aspx&quot;", page);
        }
    }
}
