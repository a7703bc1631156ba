<%@ Page Language="C#" %>
<%@ Implements Interface="cz.GarviZo.WebControls.Forms.IFormPage" %>
<%@ Implements Interface="cz.GarviZo.WebControls.IPrintablePage" %>
<%@ Register TagPrefix="gzf" Namespace="cz.GarviZo.WebControls.Forms" Assembly="cz.GarviZo.WebControls" %>
<%@ Import Namespace="cz.belletix.util" %>
<%@ Import Namespace="cz.ZentaVia.Web.AspNet" %>
<%@ Import Namespace="cz.ZentaVia.Web.Controls" %>
<%-- Input controls. Inputs.aspx?mode=edit (default), view (IFormPage read-only) or print (IPrintablePage):
     001 Calendar and the Form* controls, 012 CalendarSingleDay/CalendarMultiDay/CalendarRange (flatpickr),
     AjaxSearch against Search.ashx, ColorPicker, PasswordValidator, ClickOnceButton, 001 TextBox, QRCode and
     ToolTip. "Save" posts the form back and lists what the server got. --%>
<script runat="server">
    string Mode { get { return Request.QueryString["mode"] ?? "edit"; } }

    public bool IsEditMode { get { return Mode == "edit"; } }

    public bool IsPrint { get { return Mode == "print"; } }

    protected void Page_Load(object sender, EventArgs e)
    {
        ILocalizationContext context = RequestLocalizationContextFactory.GetContext(() => "en-US");
        pvPassword.Localize(context, "inputs");
        asGuest.Localize(context, "inputs");

        ttHelp.Add(tbNote, "At most 40 characters");
        ttHelp.Add(cpRoomColor, new ToolTipMessage("Colour of the room on the plan", eToolTipTrigger.Hover, eToolTipPosition.Bottom));

        if (IsPostBack) return;
        calArrival.Date = new DateTime(2026, 5, 12);
        fcalDeparture.Date = new DateTime(2026, 5, 15);
        ftbGuest.Text = "Alice Novak";
        ftbPrice.Text = "12500";
        fddBoard.SelectedIndex = 1;
        fcbParking.Checked = true;
        fcblExtras.Items[0].Selected = true;
        fcblExtras.Items[2].Selected = true;
        csdCheckIn.Date = new DateTime(2026, 5, 12);
        crStay.DateFrom = new DateTime(2026, 5, 12);
        crStay.DateTo = new DateTime(2026, 5, 15);
        tbNote.Text = "Late arrival";
    }

    protected void btnSave_Click(object sender, EventArgs e)
    {
        System.Threading.Thread.Sleep(500);
        lbResult.Text = Server.HtmlEncode(string.Format(
            "001 Calendar: {0:d}; FormCalendar: {1:d}; guest: {2}; price: {3}; board: {4}; parking: {5}; single day: {6:d}; range: {7:d} - {8:d}; days: {9}; search: {10} ({11}); colour: {12}; password valid: {13}; note: {14}",
            calArrival.Date, fcalDeparture.Date, ftbGuest.Text, ftbPrice.Text, fddBoard.SelectedItem.Text, fcbParking.Checked,
            csdCheckIn.Date, crStay.DateFrom, crStay.DateTo, string.Join(", ", Array.ConvertAll(cmdDays.Dates ?? new DateTime[0], d => d.ToString("d"))), asGuest.SelectedItemText, asGuest.SelectedItemID,
            cpRoomColor.Color, pvPassword.Validate(), tbNote.Text));
        qrBooking.Data = "Booking " + ftbGuest.Text + " " + csdCheckIn.Date.ToString("yyyy-MM-dd");
    }

    protected void asGuest_SelectedItemChanged(object sender, cz.ZentaVia.Web.Controls.IDEventArgs e)
    {
        lbSearch.Text = "Selected guest ID " + e.ID;
    }

    protected void csdCheckIn_DateChanged(object sender, DateEventArgs e)
    {
        lbSearch.Text = "Check-in changed to " + csdCheckIn.Date.ToString("d");
    }
</script>
<!DOCTYPE html>
<html>
<head runat="server">
  <meta charset="utf-8" />
  <title>Input controls</title>
  <link rel="stylesheet" href="site.css" />
  <link rel="stylesheet" href="controls.css" />
  <style type="text/css">.pass_ok { color: #060; } .pass_ok:before { content: "\2714 "; } .pass_fail { color: #c00; } .pass_fail:before { content: "\2716 "; }</style>
</head>
<body>
  <form id="frmMain" runat="server">
    <h1>Input controls (<%= Mode %> mode)</h1>
    <p><a href="Default.aspx">Home</a> | <a href="Inputs.aspx?mode=edit">Edit</a> | <a href="Inputs.aspx?mode=view">Read-only</a> | <a href="Inputs.aspx?mode=print">Print</a></p>
    <table class="grid">
      <tr><td>Arrival (001 Calendar)</td><td><gz:Calendar ID="calArrival" runat="server" Language="en" CalendarImgUrl="~/images/calendar.gif" /></td></tr>
      <tr><td>Departure (FormCalendar)</td><td><gzf:FormCalendar ID="fcalDeparture" runat="server" Language="en" CalendarImgUrl="~/images/calendar.gif" /></td></tr>
      <tr><td>Guest (FormTextBox)</td><td><gzf:FormTextBox ID="ftbGuest" runat="server" /></td></tr>
      <tr><td>Price (FormTextBox, currency)</td><td><gzf:FormTextBox ID="ftbPrice" runat="server" StaticFormat="Currency" StaticFormatData="CZK" /></td></tr>
      <tr><td>Board (FormDropDownList)</td><td><gzf:FormDropDownList ID="fddBoard" runat="server">
        <asp:ListItem Value="0">No board</asp:ListItem><asp:ListItem Value="1">Breakfast</asp:ListItem><asp:ListItem Value="2">Half board</asp:ListItem>
      </gzf:FormDropDownList></td></tr>
      <tr><td>Parking (FormCheckBox)</td><td><gzf:FormCheckBox ID="fcbParking" runat="server" CheckedText="yes" UnCheckedText="no" /></td></tr>
      <tr><td>Extras (FormCheckBoxList)</td><td><gzf:FormCheckBoxList ID="fcblExtras" runat="server" RepeatDirection="Horizontal" StaticItemSeparator=", ">
        <asp:ListItem Value="1">Towels</asp:ListItem><asp:ListItem Value="2">Cot</asp:ListItem><asp:ListItem Value="3">Late check-out</asp:ListItem>
      </gzf:FormCheckBoxList></td></tr>
      <tr><td>Check-in (012 CalendarSingleDay)</td><td><zv:CalendarSingleDay ID="csdCheckIn" runat="server" LocaleCode="en-gb" AutoPostBack="true" OnDateChanged="csdCheckIn_DateChanged" /></td></tr>
      <tr><td>Cleaning days (CalendarMultiDay)</td><td><zv:CalendarMultiDay ID="cmdDays" runat="server" LocaleCode="cs-cz" /></td></tr>
      <tr><td>Stay (CalendarRange)</td><td><zv:CalendarRange ID="crStay" runat="server" LocaleCode="en-gb" /></td></tr>
      <tr><td>Guest search (AjaxSearch)</td><td><zv:AjaxSearch ID="asGuest" runat="server" SearchUrl="~/Search.ashx" Width="220" MinTextLength="2" ResultCount="5" AutoPostBack="true" Placeholder="Type a name" OnSelectedItemChanged="asGuest_SelectedItemChanged" /></td></tr>
      <tr><td>Room colour (ColorPicker)</td><td><zv:ColorPicker ID="cpRoomColor" runat="server" Color="#3366cc" /></td></tr>
      <tr><td>User name / password (PasswordValidator)</td><td><asp:TextBox ID="tbUser" runat="server" Text="alice" />
        <asp:TextBox ID="tbPassword" runat="server" TextMode="Password" />
        <zv:PasswordValidator ID="pvPassword" runat="server" UsernameControlID="tbUser" PasswordControlID="tbPassword" CheckMinLength="8" /></td></tr>
      <tr><td>Note (001 TextBox, at most 40 characters)</td><td><gz:TextBox ID="tbNote" runat="server" TextMode="MultiLine" MaxLength="40" Rows="2" /></td></tr>
      <tr><td>Booking code (QRCode)</td><td><zv:QRCode ID="qrBooking" runat="server" Size="96" ColorDark="#000000" ColorLight="#ffffff" Data="Booking Alice Novak 2026-05-12" /></td></tr>
    </table>
    <zv:ToolTip ID="ttHelp" runat="server" />
    <p><gz:ClickOnceButton ID="btnSave" runat="server" Text="Save" DisabledText="Saving..." OnClick="btnSave_Click" /></p>
    <p><asp:Label ID="lbSearch" runat="server" EnableViewState="false" /></p>
    <p><asp:Label ID="lbResult" runat="server" EnableViewState="false" /></p>
  </form>
</body>
</html>
