<%@ Page Language="C#" %>
<%@ Import Namespace="System.Collections.Generic" %>
<%@ Import Namespace="System.Linq" %>
<%@ Import Namespace="cz.ZentaVia.Web" %>
<%@ Import Namespace="cz.ZentaVia.Web.Components" %>
<%@ Import Namespace="cz.ZentaVia.Web.DataBags" %>
<%@ Import Namespace="cz.ZentaVia.Components.Accountancy" %>
<script runat="server">
    // APIClientBase asking this app's JSON endpoint VatRates.ashx, and the users remembered
    // in a login cookie by LoginCookieSerializer
    private const string LoginCookieName = "loginUsers";

    protected string ApiResult;
    protected List<CookieUser> Users;

    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        APIClientBase client = new APIClientBase(Request.Url.GetLeftPart(UriPartial.Authority) + ResolveUrl("~/"));
        VatCharge[] charges = client.Post<VatCharge[]>("VatRates.ashx", new { Date = DateTime.Today });
        ApiResult = String.Join(", ", charges.Select(it => it.Charge + " %"));

        HttpCookie cookie = Request.Cookies[LoginCookieName];
        Users = new List<CookieUser>();
        if (cookie != null && !String.IsNullOrEmpty(cookie.Value))
        {
            Users.AddRange(HttpUtility.UrlDecode(cookie.Value).Split(';').Select(LoginCookieSerializer.SerializeUser).Where(it => it != null));
        }
        if (Request.HttpMethod == "POST" && !String.IsNullOrEmpty(Request.Form["userName"]))
        {
            Users.Add(new CookieUser { UserName = Request.Form["userName"], FriendlyName = Request.Form["friendlyName"], AvatarName = Request.Form["avatarName"] });
            // the serialized users hold ';', which ends a cookie value, so the value is URL-encoded
            Response.Cookies.Add(new HttpCookie(LoginCookieName, HttpUtility.UrlEncode(LoginCookieSerializer.DeserializeUsers(Users))) { Expires = DateTime.Now.AddDays(30) });
        }
    }
</script>
<!DOCTYPE html>
<html>
<head><title>Services</title></head>
<body>
  <h1>Services</h1>
  <p>VAT rates valid today from VatRates.ashx through APIClientBase: <span id="apiResult"><%= HttpUtility.HtmlEncode(ApiResult) %></span></p>
  <p><a href="Feed.aspx">Atom feed of the VAT rates</a></p>
  <h2>Users remembered in the login cookie</h2>
  <ul id="users">
    <% foreach (CookieUser user in Users) { %><li><%= HttpUtility.HtmlEncode(user.UserName + " (" + user.FriendlyName + ", " + user.AvatarName + ")") %></li><% } %>
  </ul>
  <form method="post" action="Services.aspx">
    <input name="userName" placeholder="user name" /> <input name="friendlyName" placeholder="friendly name" /> <input name="avatarName" placeholder="avatar" />
    <input type="submit" value="Remember" />
  </form>
</body>
</html>
