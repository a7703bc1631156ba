<%@ Page Language="C#" %>
<%@ Import Namespace="cz.belletix.util" %>
<%@ Import Namespace="cz.GarviZo.WebControls" %>
<%@ Import Namespace="cz.ZentaVia.Web.AspNet" %>
<script runat="server">
    // Localized.aspx?lang=cs-CZ: the texts of section "localized" of the language file of that code
    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        ILocalizationContext context = RequestLocalizationContextFactory.GetContext(() => Request.QueryString["lang"] ?? "en-US");
        new Localizator(this, context, "localized").Localize();
        Title = context.GetText("localized", "title");
        lblLanguage.Text = context.LanguageCodeISO;
    }
</script>
<!DOCTYPE html>
<html>
<head runat="server"><meta charset="utf-8" /><title></title></head>
<body>
  <gzm:Form id="frmLocalized" method="post" runat="server">
    <h1><gz:lngLabel ID="greeting" runat="server" /></h1>
    <p><gz:lngHyperLink ID="rooms" runat="server" NavigateUrl="~/rooms/5" /></p>
    <p>
      <gz:lngLabel ID="name" runat="server" AssociatedControlID="tbName" />
      <asp:TextBox ID="tbName" runat="server" />
      <gz:lngRequiredFieldValidator ID="namerequired" runat="server" ControlToValidate="tbName" />
    </p>
    <p><gz:lngCheckBox ID="agree" runat="server" /></p>
    <p><gz:lngButton ID="book" runat="server" /></p>
    <p>Language: <asp:Label ID="lblLanguage" runat="server" /></p>
  </gzm:Form>
</body>
</html>
