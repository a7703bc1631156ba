/*
 * Builds a Swal dialog options object as JavaScript literal text and appends "{...}" to a
 * StringBuilder; UIAlertNotifyContainer wraps each result in a queue push. RenderJObject first
 * validates the bag, then adds each option as a "name: value" fragment and joins them with commas.
 * Footer links come from RenderHyperLink, which also sets the new-tab and close-on-click
 * attributes. The nested SwalConfig bag classes map the same option names for JSON serialization,
 * but RenderJObject builds its text without them.
 */
using cz.ZentaVia.Web.Javascript;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;

namespace cz.ZentaVia.Web
{
  public static class SwalRenderer
  {
    private static void ValidateSwal(UIAlertNotifyBag it)
    {
      // Both icon settings would each emit an iconHtml option, so only one may be set.
      if(!string.IsNullOrEmpty(it.IconHtml) && !string.IsNullOrEmpty(it.IconFontAwesome))
      {
        throw new InvalidOperationException("Unable to use IconFontAwesome and IconHtml at the same time");
      }

      if(it.ShowAsToast && it.TimeOut > 0)
      {
        throw new InvalidOperationException("Toast and Timeout cannot be used together, toasts are tweaked for in-app notification, use Notyf or imui notifications instead");
      }
    }

    public static void RenderJObject(UIAlertNotifyBag it, StringBuilder sb)
    {
      ValidateSwal(it);
      var props = new List<string>();
      props.Add(Javascript.Utils.JObjectProperty("icon", it.Style.ToString()));
      props.Add(Javascript.Utils.JObjectProperty("title", it.Caption));

      if(!string.IsNullOrEmpty(it.Text))
      {
        // TextAsHtml picks the "html" key, whose content the dialog treats as markup, instead of
        // "text".
        props.Add(Javascript.Utils.JObjectProperty(it.TextAsHtml ? "html" : "text", it.Text));
      }

      if(!string.IsNullOrEmpty(it.CustomCssClass))
      {
        props.Add("customClass: { popup: '" + HttpUtility.JavaScriptStringEncode(it.CustomCssClass) + "' }");
      }

      if(!string.IsNullOrEmpty(it.IconFontAwesome))
      {
        // The class name is attribute-encoded inside the <i> tag, and the tag is then escaped into
        // a single-quoted JavaScript string.
        props.Add("iconHtml: '" + HttpUtility.JavaScriptStringEncode("<i class=\"" + HttpUtility.HtmlAttributeEncode(it.IconFontAwesome) + "\"></i>") + "'");
        props.Add("customClass: { icon: \"swal2-icon-fa\" }");
      }

      if(!string.IsNullOrEmpty(it.IconHtml))
      {
        props.Add("iconHtml: '" + HttpUtility.JavaScriptStringEncode(it.IconHtml) + "'");
      }

      // Dismissing is allowed only for non-toast info or success alerts, or when the override is
      // set; an error alert without the override gets false.
      var allowOutsideClickEnterKey = !it.ShowAsToast && (it.Style == eAlertNotifyStyle.info || it.Style == eAlertNotifyStyle.success || it.AllowOutsideClickOverride);

      if(it.ShowAsToast)
      {
        props.Add(Javascript.Utils.JObjectProperty("toast", true));
      }
      else
      {
        // These three options are written only for non-toast dialogs.
        props.Add(Javascript.Utils.JObjectProperty("heightAuto", false));
        props.Add(Javascript.Utils.JObjectProperty("allowOutsideClick", allowOutsideClickEnterKey));
        props.Add(Javascript.Utils.JObjectProperty("allowEnterKey", allowOutsideClickEnterKey));
      }

      // Always written; for a toast the flag is false, so Escape does not close it.
      props.Add(Javascript.Utils.JObjectProperty("allowEscapeKey", allowOutsideClickEnterKey));

      props.Add(Javascript.Utils.JObjectProperty("showConfirmButton", it.ShowConfirmButton));
      props.Add(Javascript.Utils.JObjectProperty("showCloseButton", it.ShowCloseButton));

      var hyperLink = GetFooterHyperLink(it);

      if(hyperLink != null)
      {
        props.Add(Javascript.Utils.JObjectProperty("footer", hyperLink));
      }

      if(it.Position != eAlertPosition.Unspecified)
      {
        // Underscores in the enum name become hyphens to form the position string.
        props.Add(Javascript.Utils.JObjectProperty("position", it.Position.ToString().Replace('_', '-')));
      }

      // add it after toasts
      if(it.TimeOut > 0)
      {
        // Validation has already ruled out toasts here, so a timer only goes on a modal dialog.
        props.Add(Javascript.Utils.JObjectProperty("timer", it.TimeOut));
      }

      if(!string.IsNullOrEmpty(it.OnPreClose))
      {
        // OnPreClose is inserted raw as the body of an arrow function, so it must be a valid
        // JavaScript expression.
        props.Add("onPreClose: () => " + it.OnPreClose + " ");
      }

      // offsets the popup when there is a vertical scrollbar      
      props.Add(Javascript.Utils.JObjectProperty("scrollbarPadding", it.ScrollbarPadding));

      sb.Append("{");
      sb.Append(string.Join(",", props));
      sb.Append("}");
    }

    private static string GetFooterHyperLink(UIAlertNotifyBag it)
    {
      return RenderHyperLink(it.LinkUrl, it.LinkText, it.LinkSwalClose, "Swal.close()");
    }

    /// <summary>
    /// Returns null when the URL or text is empty. Only CloseAlways uses jsSwalClose; the two
    /// conditional modes write Swal.close() directly.
    /// </summary>
    public static string RenderHyperLink(string url, string text, eAlertHyperlinkClickClose swalCloseMode, string jsSwalClose = "Swal.close()")
    {
      if(string.IsNullOrEmpty(url))
      {
        return null;
      }

      if(string.IsNullOrEmpty(text))
      {
        return null;
      }

      string extraInsert = null;
      string onclickAttribute = null;
      bool isInternalUrl = true;

      // A "~" path is app-relative and counts as internal; http/https links are external and get
      // target=_blank; any other URL stays internal and unchanged.
      if(url[0] == '~')
      {
        url = System.Web.VirtualPathUtility.ToAbsolute(url);
      }
      else if(url.StartsWith("http:", StringComparison.InvariantCultureIgnoreCase) || url.StartsWith("https:", StringComparison.InvariantCultureIgnoreCase))
      {
        extraInsert = " target=\"_blank\"";
        isInternalUrl = false;
      }

      switch(swalCloseMode)
      {
        case eAlertHyperlinkClickClose.CloseAlways:
          onclickAttribute = " onclick=\"" + HttpUtility.HtmlAttributeEncode(jsSwalClose) + ";\"";
          break;

        case eAlertHyperlinkClickClose.CloseLocalOnly:
          if(isInternalUrl)
          {
            onclickAttribute = " onclick=\"Swal.close();\"";
          }
          break;

        case eAlertHyperlinkClickClose.CloseOnBlankOnly:
          if(!isInternalUrl)
          {
            onclickAttribute = " onclick=\"Swal.close();\"";
          }
          break;

        case eAlertHyperlinkClickClose.DoNotClose:
          break;

        default:
          // Any enum value not handled above throws here.
          throw new NotImplementedException("LinkSwalClose: " + swalCloseMode.ToString());
      }

      return string.Format("<a href=\"{0}\"{1}{2}>{3}</a>", HttpUtility.HtmlAttributeEncode(url), extraInsert, onclickAttribute, HttpUtility.HtmlEncode(text));
    }

    /// <summary>
    /// Maps dialog options to JSON names. AllowDismiss is not serialized itself but feeds
    /// allowEscapeKey here, and in the alert subclass allowOutsideClick and allowEnterKey as well.
    /// </summary>
    public class SwalConfigBag
    {
      [JsonProperty("icon")]
      public string Icon { get; set; }

      [JsonProperty("title")]
      public string Title { get; set; }

      [JsonProperty("text")]
      public string Text { get; set; }

      [JsonProperty("html")]
      public string TextHtml { get; set; }

      [JsonProperty("customClass")]
      public CustomClassBag CustomClass { get; set; }

      [JsonProperty("iconHtml")]
      public string IconHtml { get; set; }

      [JsonProperty("showConfirmButton")]
      public bool ShowConfirmButton { get; set; }

      [JsonProperty("showCloseButton")]
      public bool ShowCloseButton { get; set; }

      [JsonProperty("footer")]
      public string FooterHtml { get; set; }

      [JsonProperty("position")]
      public string Position { get; set; }

      /// <summary>
      /// Being an int, the timer is serialized even when it is 0.
      /// </summary>
      [JsonProperty("timer")]
      public int TimeOut { get; set; }

      [JsonProperty("allowEscapeKey")]
      public bool AllowEscapeKey => AllowDismiss;

      [JsonIgnore]
      public bool AllowDismiss { get; set; }



      public class CustomClassBag
      {
        [JsonProperty("popup")]
        public string PopUp { get; set; }

        [JsonProperty("icon")]
        public string Icon { get; set; }
      }
    }

    /// <summary>
    /// Adds a fixed "toast": true and none of the alert-only dismissal options.
    /// </summary>
    public class SwalConfigToastBag : SwalConfigBag
    {

      [JsonProperty("toast")]
      public bool Toast => true;
    }

    /// <summary>
    /// Adds the modal-only options: heightAuto is always false, and outside-click and Enter-key
    /// dismissal follow AllowDismiss.
    /// </summary>
    public class SwalConfigAlertBag : SwalConfigBag
    {
      [JsonProperty("heightAuto")]
      public bool HeightAuto => false;

      [JsonProperty("allowOutsideClick")]
      public bool AllowOutsideClick => AllowDismiss;

      [JsonProperty("allowEnterKey")]
      public bool AllowEnterKey => AllowDismiss;


    }
  }
}
