<%@ Page Language="C#" MasterPageFile="~/Site.master" Inherits="cz.ZentaVia.Web.AspNet.ParentPageBase" %>
<%@ Implements Interface="cz.ZentaVia.Web.AspNet.ISessionViewStateEnabled" %>
<%@ Import Namespace="cz.GarviZo.WebControls" %>
<%@ Import Namespace="cz.ZentaVia.Web" %>
<%@ Import Namespace="cz.ZentaVia.Web.AspNet" %>
<%@ Import Namespace="cz.ZentaVia.Web.Controls" %>
<%-- Page infrastructure. Infrastructure.aspx?hotel=N on ParentPageBase: a postback must come back with
     the query string it was rendered with (else PostBackQueryStringMismatchException), the anonymous
     postback container, session-tokenized data, client form validation (markup in a field stops the
     submit), view state kept on the server (ISessionViewStateEnabled, configured in Global.asax), the
     master page's head links (Site.master), a ContextWindow opening RoomEdit.aspx, UIAlertNotify alerts
     (SweetAlert2) and notifications (Notyf), FormPersister, KeepAlive with KeepAliveHandler, and
     SessionTimeoutAlert. --%>
<script runat="server">
    static readonly ISessionTokenizationProvider Tokenizer = new SessionTokenizationProvider();

    protected override ISessionTokenizationProvider SessionTokenizationProvider { get { return Tokenizer; } }

    protected override string ClientFormValidateErrorText { get { return "Please remove the markup (<...) from the form."; } }

    protected override void RedirectToNoViewStatePage()
    {
        Response.Redirect("~/Infrastructure.aspx?expired=1");
    }

    [FormPersistent]
    public string Filter
    {
        get { return tbFilter.Text; }
        set { tbFilter.Text = value; }
    }

    int PostBacks
    {
        get { return (int)(ViewState["postbacks"] ?? 0); }
        set { ViewState["postbacks"] = value; }
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        // a short session, so that SessionTimeoutAlert's warning comes after a minute
        Session.Timeout = 2;
        if (IsPostBack)
        {
            PostBacks++;
            return;
        }
        AddSessionTokenized(new[] { "Room 101", "Room 102", "Room 204" }, "freerooms");
        if (FormPersister.LoadData()) lbFilterState.Text = "Filter restored from the session.";
    }

    protected void btnCheck_Click(object sender, EventArgs e)
    {
        TokenizedData rooms = GetSessionTokenized("freerooms");
        lbToken.Text = rooms.Valid ? "Free rooms of this page: " + string.Join(", ", (string[])rooms.Data) : "No tokenized data for this page.";
    }

    protected void btnAlert_Click(object sender, EventArgs e)
    {
        NotificationQueue.AddAlert(new UIAlertNotifyBag(eAlertNotifyStyle.success, "Reservation saved") { Text = "Room 204, 12.5. - 15.5.", LinkUrl = "~/Data.aspx", LinkText = "Show reservations" });
        NotificationQueue.AddNotify(new UIAlertNotifyBag(eAlertNotifyStyle.info, "E-mail sent to the guest") { TimeOut = 4000 });
    }

    protected void btnRemember_Click(object sender, EventArgs e)
    {
        FormPersister.SaveData();
        lbFilterState.Text = "Filter saved; open the page again to get it back.";
    }

    protected override void OnAnonymousPostBack(object sender, CommandEventArgs e)
    {
        if (e.CommandName == "GREET")
        {
            lbAnonymous.Text = "Anonymous postback: " + e.CommandArgument;
            return;
        }
        base.OnAnonymousPostBack(sender, e);
    }

    protected void Page_PreRender(object sender, EventArgs e)
    {
        lnkGreet.NavigateUrl = getAnonymousPostBack("GREET", "hello", true);
        lnkRefresh.NavigateUrl = getAnonymousPostBack("PAGE_REFRESH", null, true);
        lnkRoom.NavigateUrl = ContextWindow.getJavascriptCall("~/RoomEdit.aspx", "roomSaved", "id=5", true, false);
        lbPostBacks.Text = PostBacks.ToString();
        NotificationQueue.Render(this);
    }
</script>
<asp:Content ID="cntMain" ContentPlaceHolderID="cphMain" runat="server">
  <h1>Page infrastructure</h1>
  <p>Postbacks of this page (view state kept on the server): <asp:Label ID="lbPostBacks" runat="server" EnableViewState="false" /></p>
  <p><asp:TextBox ID="tbComment" runat="server" /> <asp:Button ID="btnSend" runat="server" Text="Send" />
     (markup such as &lt;b&gt; is stopped in the browser)</p>
  <p><asp:Button ID="btnCheck" runat="server" Text="Tokenized data" OnClick="btnCheck_Click" /> <asp:Label ID="lbToken" runat="server" EnableViewState="false" /></p>
  <p><asp:HyperLink ID="lnkGreet" runat="server" Text="Anonymous postback" /> <asp:Label ID="lbAnonymous" runat="server" EnableViewState="false" />
     | <asp:HyperLink ID="lnkRefresh" runat="server" Text="Refresh the page" /></p>
  <p><asp:Button ID="btnAlert" runat="server" Text="Alert and notification" OnClick="btnAlert_Click" /></p>
  <p>Filter: <asp:TextBox ID="tbFilter" runat="server" /> <asp:Button ID="btnRemember" runat="server" Text="Remember" OnClick="btnRemember_Click" />
     <asp:Label ID="lbFilterState" runat="server" EnableViewState="false" /></p>
  <p><asp:HyperLink ID="lnkRoom" runat="server" Text="Rename room 5 (context window)" /> <span id="lbRoom"></span></p>
  <zv:ContextWindow ID="cwMain" runat="server" />
  <zv:KeepAlive ID="kaSession" runat="server" />
  <zv:SessionTimeoutAlert ID="staSession" runat="server" WarningMinutes="1" UseToDateTimeUI="true" AlertTextFromat="Your session ends in {0} minute(s), at {1:HH:mm} (Prague time)." TimeoutEvent="Nothing" />
  <script type="text/javascript">
    function roomSaved(message) { document.getElementById('lbRoom').textContent = message; }
  </script>
</asp:Content>
