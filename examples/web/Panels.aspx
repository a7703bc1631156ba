<%@ Page Language="C#" %>
<%-- Panels and tabs of 001 (TabView/TabPanel, FramePanel, MenuFramePanel, PageMenuPanel, PopOutPanel)
     and 012 (CollapsePanel, InfoPanel). A tab click posts back and switches the view; the panels keep
     their collapsed state across postbacks, which the info panel reports. --%>
<script runat="server">
    protected void Page_PreRender(object sender, EventArgs e)
    {
        if (!IsPostBack) return;
        infState.Show(cz.ZentaVia.Web.Controls.InfoPanel.eStyle.GreenInfo,
            string.Format("Active tab: {0}; collapse panel collapsed: {1}; frame panel collapsed: {2}; menu frame panel collapsed: {3}",
                tvMain.ActiveViewIndex + 1, cpDetails.Collapsed, fpFrame.Collapsed, mfpMenu.Collapsed));
    }

    protected void cpDetails_CollapsedChanged(object sender, cz.ZentaVia.Web.Controls.GenericEventArgs<bool> e)
    {
        lbEvents.Text += "CollapsePanel changed to " + (e.Data ? "collapsed" : "expanded") + ". ";
    }
</script>
<!DOCTYPE html>
<html>
<head runat="server">
  <meta charset="utf-8" />
  <title>Panels and tabs</title>
  <link rel="stylesheet" href="site.css" />
  <link rel="stylesheet" href="controls.css" />
  <script type="text/javascript" src="js/site.js"></script>
</head>
<body>
  <form id="frmMain" runat="server">
    <h1>Panels and tabs</h1>
    <p><a href="Default.aspx">Home</a></p>
    <zv:InfoPanel ID="infState" runat="server" Visible="false" />
    <p><asp:Label ID="lbEvents" runat="server" EnableViewState="false" /></p>

    <h2>TabView</h2>
    <gz:TabView ID="tvMain" runat="server" CssClass="tabview" ActiveViewIndex="0">
      <gz:TabPanel ID="tabGuests" runat="server" Caption="Guests">
        <p>Guest list: Alice, Bob, Carol.</p>
      </gz:TabPanel>
      <gz:TabPanel ID="tabRooms" runat="server" Caption="Rooms">
        <p>Rooms 101 to 120, two of them free.</p>
      </gz:TabPanel>
      <gz:TabPanel ID="tabBilling" runat="server" Caption="Billing">
        <p>Open invoices: 3.</p>
      </gz:TabPanel>
      <gz:TabPanel ID="tabClosed" runat="server" Caption="Archive" Enabled="false">
        <p>Not reachable: the tab is disabled.</p>
      </gz:TabPanel>
      <asp:View ID="viewNotes" runat="server">
        <p>Notes: none.</p>
      </asp:View>
    </gz:TabView>

    <h2>FramePanel</h2>
    <gz:FramePanel ID="fpFrame" runat="server" CssClass="framepanel" Caption="Reservation" Expandable="true" Printable="true">
      <p>Arrival 12.5., departure 15.5., two adults.</p>
    </gz:FramePanel>

    <h2>MenuFramePanel</h2>
    <gz:MenuFramePanel ID="mfpMenu" runat="server" CssClass="menuframepanel" Caption="Today's tasks" Collapsable="true" ExpandHint="Collapse or expand">
      <ul><li>Check in room 104</li><li>Order towels</li></ul>
    </gz:MenuFramePanel>

    <h2>PageMenuPanel</h2>
    <gz:PageMenuPanel ID="pmpMenu" runat="server" CssClass="pagemenupanel" ContentCssClass="content" CollapserCssClass="collapser"
        CollapseImageUrl="images/collapse.gif" ExpandImageUrl="images/expand.gif">
      <a href="Default.aspx">Home</a> | <a href="Panels.aspx">Panels</a>
    </gz:PageMenuPanel>

    <h2>PopOutPanel</h2>
    <asp:HyperLink ID="lnkPop" runat="server" NavigateUrl="javascript:void(0);" Text="Show the room details" />
    <gz:PopOutPanel ID="popDetails" runat="server" CssClass="popout" TriggerControlID="lnkPop" TriggerEvent="Click" Position="Bottom" Sticky="true">
      Room 104: double bed, balcony, sea view.
    </gz:PopOutPanel>

    <h2>CollapsePanel</h2>
    <zv:CollapsePanel ID="cpDetails" runat="server" CssClass="collapsepanel" CssClassHeader="header" CssClassHeaderText="title" CssClassHeaderControl="control"
        CssClassContent="content" CssClassFooter="footer" HeaderText="Details (click the header)" FooterText="Footer of the panel" ShowFooter="true"
        Collapsable="true" CollapseEvent="HeaderClick" CollapseImageUrl="images/collapse.gif" ExpandImageUrl="images/expand.gif"
        OnCollapsedChanged="cpDetails_CollapsedChanged">
      <p>Payment by card, deposit 50 %.</p>
    </zv:CollapsePanel>

    <p><asp:Button ID="btnPost" runat="server" Text="Post back" /></p>
  </form>
</body>
</html>
