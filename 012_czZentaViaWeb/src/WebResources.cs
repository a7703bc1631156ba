using System.Web.UI;

// Client scripts, styles and images the controls register as web resources (embedded by Resources.props).
[assembly: WebResource("cz.ZentaVia.Web.Javascript.JS.jquery.js", "text/javascript")]
[assembly: WebResource("cz.ZentaVia.Web.Javascript.JS.clientforminputvalidator.js", "text/javascript")]
[assembly: WebResource("cz.ZentaVia.Web.Javascript.JS.jquery.simplemodal.js", "text/javascript")]
[assembly: WebResource("cz.ZentaVia.Web.Javascript.CSS.simplemodal.css", "text/css")]
[assembly: WebResource("cz.ZentaVia.Web.Javascript.CSS.ajaxsearch.css", "text/css")]
[assembly: WebResource("cz.ZentaVia.Web.Controls.JS.ajaxsearch.js", "text/javascript")]
[assembly: WebResource("cz.ZentaVia.Web.Controls.JS.collapsepanel.js", "text/javascript")]
[assembly: WebResource("cz.ZentaVia.Web.Controls.JS.cntxwindow.js", "text/javascript")]
[assembly: WebResource("cz.ZentaVia.Web.Controls.JS.cntxwindow-page.js", "text/javascript")]
[assembly: WebResource("cz.ZentaVia.Web.Controls.JS.tooltip.js", "text/javascript")]
[assembly: WebResource("cz.ZentaVia.Web.Controls.CSS.tooltip.css", "text/css")]
[assembly: WebResource("cz.ZentaVia.Web.Controls.JS.qrcode.min.js", "text/javascript")]
[assembly: WebResource("cz.ZentaVia.Web.Controls.JS.jquery.minicolors.js", "text/javascript")]
[assembly: WebResource("cz.ZentaVia.Web.Controls.CSS.jquery.minicolors.css", "text/css", PerformSubstitution = true)]
[assembly: WebResource("cz.ZentaVia.Web.Controls.CSS.jquery.minicolors.png", "image/png")]
[assembly: WebResource("cz.ZentaVia.Web.Controls.CSS.infopanel.css", "text/css")]
