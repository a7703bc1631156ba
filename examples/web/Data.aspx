<%@ Page Language="C#" %>
<%@ Import Namespace="System.Data" %>
<%@ Import Namespace="System.Collections.Generic" %>
<%@ Import Namespace="cz.ZentaVia.Core" %>
<%-- Data controls with data made by the page: 001 CurrencyLabel/CurrencyField/CurrencyColumn (015 Util
     money formatting), cssDataGrid with BoundColumnDef/BoundColumnDefVal/ExtendedBoundColumn, lngGridView,
     012 DynamicGridView with its Dynamic*Field columns (a column mask picked by check boxes), the Ellipsis
     columns and labels, GroupDropDownList (ItemGroup<IDNameBag>), htDropDownList, KeyRepeater. --%>
<script runat="server">
    [Flags]
    public enum eReservationColumns : ulong { Guest = 1, Room = 2, Note = 4, Price = 8 }

    DataTable MakeReservations()
    {
        DataTable t = new DataTable("reservations");
        t.Columns.Add("ID", typeof(int));
        t.Columns.Add("Guest", typeof(string));
        t.Columns.Add("Room", typeof(string));
        t.Columns.Add("Note", typeof(string));
        t.Columns.Add("Price", typeof(decimal));
        t.Columns.Add("Currency", typeof(string));
        t.Columns.Add("Deposit", typeof(decimal));
        t.Columns.Add("Paid", typeof(bool));
        t.Rows.Add(1, "Alice Novak", "101", "Late arrival after midnight, please keep the key at the reception desk", 12500.5m, "CZK", 0m, true);
        t.Rows.Add(2, "Bob Svoboda", null, "Vegetarian breakfast", 310m, "EUR", 100m, false);
        t.Rows.Add(3, "Carol Dvorak", "204", null, -45.25m, "EUR", DBNull.Value, true);
        return t;
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        lbPrice.Value = 1234567.891m;
        lbRefund.Value = -250m;
        lbZero.Value = 0m;
        elNote.Text = "A note that is far too long to show whole in a narrow column of the page";
        // The dynamic grid keeps no view state: its declared columns come back on each request and
        // the mask of the checked boxes picks them before the grid's own Load.
        BindDynamic();

        if (IsPostBack) return;

        DataTable t = MakeReservations();
        dgReservations.DataSource = t;
        dgReservations.DataBind();
        dgPaged.DataSource = t;
        dgPaged.DataBind();
        dgPaged.InsertSeparator(dgPaged.Items.Count, "End of the page");
        gvReservations.DataSource = t;
        gvReservations.DataBind();
        krReservations.DataSource = t;
        krReservations.DataBind();

        List<ItemGroup<IDNameBag>> groups = new List<ItemGroup<IDNameBag>>();
        ItemGroup<IDNameBag> floor1 = new ItemGroup<IDNameBag>("First floor");
        floor1.Add(new IDNameBag { ID = 101, Name = "Room 101" });
        floor1.Add(new IDNameBag { ID = 102, Name = "Room 102" });
        ItemGroup<IDNameBag> floor2 = new ItemGroup<IDNameBag>("Second floor");
        floor2.Add(new IDNameBag { ID = 204, Name = "Room 204" });
        groups.Add(floor1);
        groups.Add(floor2);
        gddRooms.BindGroups(groups);

        ddBoard.Items.Add(new ListItem("No board", "0"));
        ddBoard.Items.Add(new ListItem("Breakfast", ddBoard.DividerValue));
        ddBoard.Items.Add(new ListItem("Continental", "1"));
        ddBoard.Items.Add(new ListItem("English", "2"));
        ddBoard.Items.Add(new ListItem("Half board", ddBoard.DividerValue));
        ddBoard.Items.Add(new ListItem("Dinner", "3"));

    }

    void BindDynamic()
    {
        ulong mask = 0;
        foreach (ListItem it in cblColumns.Items)
            if (it.Selected) mask |= ulong.Parse(it.Value);
        dgvDynamic.ValidateDynamicColumns(typeof(eReservationColumns));
        dgvDynamic.SetDynamicColumns(mask);
        dgvDynamic.DataSource = MakeReservations();
        dgvDynamic.DataBind();
    }

    protected void btnShow_Click(object sender, EventArgs e)
    {
        lbChoice.Text = string.Format("Room: {0} ({1}); board: {2}; keys of the repeater: {3}",
            gddRooms.SelectedItem.Text, gddRooms.SelectedValue, ddBoard.SelectedItem.Text,
            string.Join(", ", krReservations.DataKeys.ToArray()));
    }
</script>
<!DOCTYPE html>
<html>
<head runat="server">
  <meta charset="utf-8" />
  <title>Data controls</title>
  <link rel="stylesheet" href="site.css" />
  <link rel="stylesheet" href="controls.css" />
  <style type="text/css">.negative { color: #c00; } .zero { color: #888; } .positive { color: #060; }</style>
</head>
<body>
  <form id="frmMain" runat="server">
    <h1>Data controls</h1>
    <p><a href="Default.aspx">Home</a></p>

    <h2>CurrencyLabel</h2>
    <p>Price: <gz:CurrencyLabel ID="lbPrice" runat="server" CurrencyCode="CZK" />,
       refund: <gz:CurrencyLabel ID="lbRefund" runat="server" CurrencyCode="EUR" NegativeCssClass="negative" />,
       nothing due: <gz:CurrencyLabel ID="lbZero" runat="server" CurrencyCode="EUR" ZeroCssClass="zero" /></p>

    <h2>cssDataGrid with CurrencyColumn, BoundColumnDef, BoundColumnDefVal, ExtendedBoundColumn, EllipsisBoundColumn</h2>
    <gz:cssDataGrid ID="dgReservations" runat="server" AutoGenerateColumns="false" CssClass="grid" JavascriptHighlight="true">
      <Columns>
        <gz:ExtendedBoundColumn DataField="ID" HeaderText="#" />
        <gz:BoundColumnDef DataField="Room" HeaderText="Room" DefaultText="(not assigned)" />
        <zv:EllipsisBoundColumn DataField="Note" HeaderText="Note" MaxTextLength="20" />
        <gz:CurrencyColumn DataField="Price" CurrencyField="Currency" HeaderText="Price" NegativeCssClass="negative" PositiveCssClass="positive" ZeroCssClass="zero" />
        <gz:BoundColumnDefVal DataField="Deposit" HeaderText="Deposit" DefaultValue="0" DefaultValueText="none" DefaultClass="zero" />
        <gz:BoundColumnDefVal DataField="Paid" HeaderText="Paid" DefaultValueText="not yet" />
      </Columns>
    </gz:cssDataGrid>
    <p>cssDataGrid with generated columns after a declared one, paging and a separator at the end:</p>
    <gz:cssDataGrid ID="dgPaged" runat="server" CssClass="grid" AllowPaging="true" PageSize="2">
      <Columns><asp:BoundColumn DataField="Guest" HeaderText="Guest" /></Columns>
    </gz:cssDataGrid>

    <h2>lngGridView with CurrencyField and EllipsisBoundFiled</h2>
    <gz:lngGridView ID="gvReservations" runat="server" AutoGenerateColumns="false" CssClass="grid">
      <Columns>
        <asp:BoundField DataField="Guest" HeaderText="Guest" />
        <zv:EllipsisBoundFiled DataField="Note" HeaderText="Note" MaxTextLength="25" />
        <gz:CurrencyField DataField="Price" CurrencyCodeField="Currency" HeaderText="Price" NegativeCssClass="negative" />
      </Columns>
    </gz:lngGridView>

    <h2>DynamicGridView (columns picked by the mask)</h2>
    <asp:CheckBoxList ID="cblColumns" runat="server" RepeatDirection="Horizontal">
      <asp:ListItem Value="1" Selected="True">Guest</asp:ListItem>
      <asp:ListItem Value="2" Selected="True">Room</asp:ListItem>
      <asp:ListItem Value="4">Note</asp:ListItem>
      <asp:ListItem Value="8" Selected="True">Price</asp:ListItem>
    </asp:CheckBoxList>
    <zv:DynamicGridView ID="dgvDynamic" runat="server" AutoGenerateColumns="false" CssClass="grid" EnableViewState="false">
      <Columns>
        <asp:BoundField DataField="ID" HeaderText="#" />
        <zv:DynamicBoundField DataField="Guest" HeaderText="Guest" DynamicColumnBit="1" />
        <zv:DynamicHyperLinkField DataTextField="Room" DataNavigateUrlFields="Room" DataNavigateUrlFormatString="~/rooms/{0}" HeaderText="Room" DynamicColumnBit="2" />
        <zv:DynamicEllipsisBoundFiled DataField="Note" HeaderText="Note" MaxTextLength="15" DynamicColumnBit="3" />
        <zv:DynamicCurrencyField DataField="Price" CurrencyCodeField="Currency" HeaderText="Price" DynamicColumnBit="4" />
      </Columns>
    </zv:DynamicGridView>

    <h2>Ellipsis label and hyperlink</h2>
    <p><zv:EllipsisLabel ID="elNote" runat="server" MaxTextLength="30" /></p>
    <p><zv:EllipsisHyperlink ID="ehRules" runat="server" MaxTextLength="18" NavigateUrl="~/Default.aspx" Text="House rules and the cancellation policy" /></p>

    <h2>GroupDropDownList, htDropDownList</h2>
    <p>Room: <zv:GroupDropDownList ID="gddRooms" runat="server" />
       Board: <gz:htDropDownList ID="ddBoard" runat="server" /></p>

    <h2>KeyRepeater</h2>
    <zv:KeyRepeater ID="krReservations" runat="server" DataKeyField="ID">
      <ItemTemplate><div>Reservation <%# Eval("ID") %>: <%# Eval("Guest") %></div></ItemTemplate>
    </zv:KeyRepeater>

    <p><asp:Button ID="btnShow" runat="server" Text="Show" OnClick="btnShow_Click" /></p>
    <p><asp:Label ID="lbChoice" runat="server" EnableViewState="false" /></p>
  </form>
</body>
</html>
