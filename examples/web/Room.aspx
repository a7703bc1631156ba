<%@ Page Language="C#" %>
<script runat="server">
    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        int id;
        if (!int.TryParse(Request.QueryString["id"], out id)) throw new HttpException(404, "Room not found");
        lblRoom.Text = "Room " + id;
    }
</script>
<!DOCTYPE html>
<html>
<head><title>Room</title></head>
<body>
  <%-- reached through UrlRewriter (rooms/{id}); the form posts back to the address the browser used --%>
  <gzm:Form id="frmRoom" method="post" runat="server">
    <h1><asp:Label ID="lblRoom" runat="server" /></h1>
    <asp:Button ID="btnRefresh" runat="server" Text="Refresh" />
  </gzm:Form>
</body>
</html>
