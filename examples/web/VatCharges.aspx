<%@ Page Language="C#" %>
<%@ Import Namespace="System.Globalization" %>
<%@ Import Namespace="cz.ZentaVia.Components.Accountancy" %>
<script runat="server">
    // The VAT rates valid on a date, from the XML storage that web.config names (App_Data/VatCharges.xml)
    protected string SelectedDate;

    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        DateTime date;
        if (!DateTime.TryParseExact(Request.QueryString["date"], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
            date = DateTime.Today;
        SelectedDate = date.ToString("yyyy-MM-dd");
        rptRates.DataSource = VatChargeProvider.Current.getVatCharges(date);
        rptRates.DataBind();
    }
</script>
<!DOCTYPE html>
<html>
<head><title>VAT rates</title></head>
<body>
  <h1>VAT rates valid on <%= SelectedDate %></h1>
  <form method="get" action="VatCharges.aspx">
    <input type="date" name="date" value="<%= SelectedDate %>" />
    <input type="submit" value="Show" />
  </form>
  <ul id="rates">
    <asp:Repeater ID="rptRates" runat="server">
      <ItemTemplate><li><%# ((VatCharge)Container.DataItem).Charge %> % (<%# ((VatCharge)Container.DataItem).ValidFrom.ToString("yyyy-MM-dd") %> to <%# ((VatCharge)Container.DataItem).ValidTo.ToString("yyyy-MM-dd") %>)</li></ItemTemplate>
    </asp:Repeater>
  </ul>
</body>
</html>
