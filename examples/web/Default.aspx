<%@ Page Language="C#" Theme="Example" %>
<!DOCTYPE html>
<html>
<head runat="server">
  <title>Example web app</title>
  <link id="lnkStyle" runat="server" rel="stylesheet" href="~/site.css" />
</head>
<body>
  <%-- 001 Form (no action of its own) with 012's control adapters from App_Browsers --%>
  <gzm:Form id="frmMain" method="post" runat="server">
    <h1>Example web app</h1>
    <ul>
      <li><asp:HyperLink ID="lnkLocalizedEn" runat="server" NavigateUrl="~/Localized.aspx?lang=en-US" Text="Localized page (English)" /></li>
      <li><asp:HyperLink ID="lnkLocalizedCs" runat="server" NavigateUrl="~/Localized.aspx?lang=cs-CZ" Text="Localized page (Czech)" /></li>
      <li><asp:HyperLink ID="lnkRoom" runat="server" NavigateUrl="~/rooms/5" Text="Room 5 (rewritten URL)" /></li>
      <li><asp:HyperLink ID="lnkSecure" runat="server" NavigateUrl="~/secure/account.aspx" Text="Secure page (forwarded to HTTPS)" /></li>
      <li><asp:HyperLink ID="lnkFail" runat="server" NavigateUrl="~/Fail.aspx" Text="A page that fails (error reports)" /></li>
      <li><a href="Data.aspx">Data controls</a></li>
      <li><a href="Panels.aspx">Panels and tabs</a></li>
      <li><a href="Inputs.aspx">Input controls</a> (<a href="Inputs.aspx?mode=view">read-only</a>, <a href="Inputs.aspx?mode=print">print</a>)</li>
      <li><a href="Infrastructure.aspx?hotel=1">Page infrastructure</a></li>
    </ul>
    <asp:Panel ID="pnlNote" runat="server" BackImageUrl="~/blank.gif">
      <asp:Image ID="imgTheme" runat="server" ImageUrl="#/blank.gif" AlternateText="" />
      <asp:TextBox ID="tbNote" runat="server" TextMode="MultiLine" Text="<b>not bold</b>" />
      <asp:Button ID="btnSend" runat="server" Text="Send" PostBackUrl="~/Default.aspx" />
    </asp:Panel>
  </gzm:Form>
</body>
</html>
