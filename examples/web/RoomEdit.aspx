<%@ Page Language="C#" MasterPageFile="~/Context.master" Inherits="cz.ZentaVia.Web.Controls.ContextPage" %>
<%@ Import Namespace="cz.ZentaVia.Web" %>
<%@ Import Namespace="cz.ZentaVia.Web.AspNet" %>
<%@ Import Namespace="cz.ZentaVia.Web.Controls" %>
<%-- A ContextPage opened in the context window of Infrastructure.aspx (RoomEdit.aspx?id=N): the room
     name is kept as tokenized session data of this page; Save closes the window and calls the opening
     page's callback with the new name. --%>
<script runat="server">
    static readonly ISessionTokenizationProvider Tokenizer = new SessionTokenizationProvider();

    protected override ISessionTokenizationProvider SessionTokenizationProvider { get { return Tokenizer; } }

    protected void Page_Load(object sender, EventArgs e)
    {
        Layout.Caption = "Room " + idItem;
        Layout.SubCaption = "Rename the room";
        Layout.ButtonText = "Save";
        Layout.SetFocus(tbName);
        Layout.Click += Layout_Click;

        if (IsPostBack) return;
        string name = "Room " + idItem;
        AddSessionTokenized(name, "roomname");
        tbName.Text = name;
    }

    void Layout_Click(object sender, ContextWindowArgs e)
    {
        TokenizedData old = GetSessionTokenized("roomname");
        if (!old.Valid)
        {
            Layout.RightsViolation("The room's data are gone from the session.");
            return;
        }
        if (tbName.Text.Trim().Length == 0)
        {
            Layout.Alert(eAlertNotifyStyle.warning, "Enter a name");
            return;
        }
        RemoveSessionTokenized("roomname");
        e.Success = true;
        e.SuccessData = string.Format("{0} renamed to {1}", old.Data, tbName.Text.Trim());
    }
</script>
<asp:Content ID="cntMain" ContentPlaceHolderID="cphMain" runat="server">
  <p>Name: <asp:TextBox ID="tbName" runat="server" /></p>
</asp:Content>
