<%@ Page Language="C#" ContentType="application/atom+xml" %>
<%@ Import Namespace="cz.ZentaVia.Web.RSS" %>
<script runat="server">
    // An Atom feed written by RssXmlGenerator, one entry for each VAT rate valid today
    protected override void Render(HtmlTextWriter writer)
    {
        string self = Request.Url.GetLeftPart(UriPartial.Path);
        Atom10 feed = new Atom10("urn:example-web:vat-rates", "VAT rates");
        feed.SubTitle = "VAT rates of the example web app";
        feed.Author = new AuthorEntry("Example web app", "webmaster@example.test");
        feed.AddLink("self", "application/atom+xml", self);
        foreach (cz.ZentaVia.Components.Accountancy.VatCharge charge in cz.ZentaVia.Components.Accountancy.VatChargeProvider.Current.getVatCharges(DateTime.Today))
        {
            Atom10Entry entry = feed.AddEntry("urn:example-web:vat-rates:" + charge.Charge, "VAT " + charge.Charge + " %");
            entry.Summary = "Valid from " + charge.ValidFrom.ToString("yyyy-MM-dd") + " to " + charge.ValidTo.ToString("yyyy-MM-dd");
            entry.AddLink("alternate", "text/html", new Uri(new Uri(self), "VatCharges.aspx?date=" + DateTime.Today.ToString("yyyy-MM-dd")).ToString());
        }
        writer.Write(RssXmlGenerator.Generate(feed));
    }
</script>
