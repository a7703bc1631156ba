<%@ WebHandler Language="C#" Class="VatRatesHandler" %>
using System;
using System.Globalization;
using System.IO;
using System.Web;
using Newtonsoft.Json;
using cz.ZentaVia.Components.Accountancy;

/// <summary>
/// Small JSON endpoint for APIClientBase (Services.aspx): the VAT rates valid on a date, asked
/// for by GET ?date=yyyy-MM-dd or by POST of {"Date":"yyyy-MM-dd"}
/// </summary>
public class VatRatesHandler : IHttpHandler
{
    public class Request
    {
        public DateTime Date { get; set; }
    }

    public void ProcessRequest(HttpContext context)
    {
        DateTime date;
        if (context.Request.HttpMethod == "POST")
        {
            date = JsonConvert.DeserializeObject<Request>(new StreamReader(context.Request.InputStream).ReadToEnd()).Date;
        }
        else if (!DateTime.TryParseExact(context.Request.QueryString["date"], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
        {
            date = DateTime.Today;
        }
        context.Response.ContentType = "application/json";
        context.Response.Write(JsonConvert.SerializeObject(VatChargeProvider.Current.getVatCharges(date)));
    }

    public bool IsReusable
    {
        get { return true; }
    }
}
