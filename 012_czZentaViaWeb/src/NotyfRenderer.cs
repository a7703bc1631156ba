/*
 * Writes one JavaScript call, imui.notify.show('style', 'message', {options}), into the caller's
 * StringBuilder. The caption, an optional text span and an optional footer link are joined into a
 * single quoted string, and each piece is JavaScript-escaped on its own. The options object
 * appears only when a duration or dismissible flag applies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;

namespace cz.ZentaVia.Web
{
  public static class NotyfRenderer
  {
    public static void RenderJObject(UIAlertNotifyBag it, StringBuilder sb)
    {
      var props = new List<string>();

      // A TimeOut of zero or less leaves out duration.
      if(it.TimeOut > 0)
      {
        props.Add(Javascript.Utils.JObjectProperty("duration", it.TimeOut));
      }

      if(it.ShowConfirmButton)
      {
        props.Add(Javascript.Utils.JObjectProperty("dismissible", true));
      }      

      // The Style enum name is written as it is, without escaping.
      sb.AppendFormat("imui.notify.show('{0}', '", it.Style.ToString());
      sb.Append(HttpUtility.JavaScriptStringEncode(it.Caption));

      if(!string.IsNullOrEmpty(it.Text))
      {
        sb.Append(" <span>");
        sb.Append(HttpUtility.JavaScriptStringEncode(it.Text));
        sb.Append("</span>");
      }

      var hyperLink = GetFooterHyperLink(it);

      if(hyperLink != null)
      {
        sb.Append(HttpUtility.JavaScriptStringEncode(hyperLink));
      }

      sb.Append("'");

      if(props.Count > 0)
      {
        sb.Append(",{");
        sb.Append(string.Join(",", props));
        sb.Append("}");
      }

      sb.Append(");");
    }

    private static string GetFooterHyperLink(UIAlertNotifyBag it)
    {
      if(string.IsNullOrEmpty(it.LinkText))
      {
        return null;
      }

      if(string.IsNullOrEmpty(it.LinkUrl))
      {
        return null;
      }

      string extraInsert = null;
      string url = it.LinkUrl;

      // A "~" path is resolved against the application root; a full http/https link opens in a new
      // tab; any other URL passes through unchanged.
      if(url[0] == '~')
      {
        url = System.Web.VirtualPathUtility.ToAbsolute(url);
      }
      else if(url.StartsWith("http:", StringComparison.InvariantCultureIgnoreCase) || url.StartsWith("https:", StringComparison.InvariantCultureIgnoreCase))
      {
        extraInsert = " target=\"_blank\"";
      }

      // The URL is attribute-encoded and the text HTML-encoded here, and the caller then escapes
      // the whole tag for JavaScript.
      return string.Format("<a href=\"{0}\"{1}>{2}</a>", HttpUtility.HtmlAttributeEncode(url), extraInsert, HttpUtility.HtmlEncode(it.LinkText));
    }
  }
}
