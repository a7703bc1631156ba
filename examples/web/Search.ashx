<%@ WebHandler Language="C#" Class="Search" %>
// JSON search URL of the example app for 012 AjaxSearch: GET q (typed text), filter (FilterID), count
// (ResultCount) -> JSON array of IDNameBag items whose name contains q.
using System;
using System.Linq;
using System.Web;
using cz.ZentaVia.Core;
using Newtonsoft.Json;

public class Search : IHttpHandler
{
    static readonly IDNameBag[] Guests =
    {
        new IDNameBag { ID = 1, Name = "Alice Novak" },
        new IDNameBag { ID = 2, Name = "Bob Svoboda" },
        new IDNameBag { ID = 3, Name = "Carol Dvorak" },
        new IDNameBag { ID = 4, Name = "David Novotny" },
        new IDNameBag { ID = 5, Name = "Eva Novakova" },
    };

    public void ProcessRequest(HttpContext context)
    {
        string q = (context.Request.QueryString["q"] ?? string.Empty).Trim();
        int count;
        if (!int.TryParse(context.Request.QueryString["count"], out count) || count <= 0) count = 20;

        var found = Guests.Where(it => it.Name.IndexOf(q, StringComparison.OrdinalIgnoreCase) >= 0).Take(count).ToArray();
        context.Response.ContentType = "application/json";
        context.Response.Write(JsonConvert.SerializeObject(found));
    }

    public bool IsReusable { get { return true; } }
}
