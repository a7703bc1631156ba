using cz.ZentaVia.Web.Javascript;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;

namespace cz.ZentaVia.Web
{
  /// <summary>
  /// Options for one alert or notification. Some apply only to SweetAlert2 and are ignored by
  /// Notyf.
  /// </summary>
  public class UIAlertNotifyBag
  {
    public eAlertNotifyStyle Style { get; set; }

    public eAlertPosition Position { get; set; }

    /// <summary>
    /// FontAwesome, limited to 1 icon, example:  fas fa-info-circle
    /// </summary>
    public string IconFontAwesome { get; set; }

    /// <summary>
    /// Only Sweet alert
    /// </summary>
    public string IconHtml { get; set; }

    public bool ShowConfirmButton { get; set; }

    public bool ShowCloseButton { get; set; }

    public string Caption { get; set; }

    public string Text { get; set; }

    /// <summary>
    /// ~ relative
    /// </summary>
    public string LinkUrl { get; set; }

    public string LinkText { get; set; }

    /// <summary>
    /// Only Sweet alert, enabled by default
    /// </summary>
    public eAlertHyperlinkClickClose LinkSwalClose { get; set; }

    /// <summary>
    /// If not set, notification doesn't disappear 
    /// </summary>
    public int TimeOut { get; set; }

    /// <summary>
    /// Only Sweet alert Toast. LinkSwalClose, allow outside click, allow enter key and close button ignored. Does not work with timeouts
    /// </summary>
    public bool ShowAsToast { get; set; }

    public bool AllowOutsideClickOverride { get; set; }

    /// <summary>
    /// Only Sweet alert
    /// </summary>
    public bool ScrollbarPadding { get; set; }

    /// <summary>
    /// Only Sweet alert - appends css class to popup
    /// </summary>
    public string CustomCssClass { get; set; }

    /// <summary>
    /// Only Sweet alert
    /// </summary>
    public bool TextAsHtml { get; set; }

    /// <summary>
    /// Only Sweet alert
    /// </summary>
    public string OnPreClose { get; set; }

    public UIAlertNotifyBag(eAlertNotifyStyle style, string message)
    {
      this.Style = style;
      this.Caption = message;
      // The confirm button is on by default; in Notyf this makes the notification dismissible.
      this.ShowConfirmButton = true;
    }
  }

  /// <summary>
  /// Collects alerts and notifications for one page and writes them out as one startup script.
  /// </summary>
  public class UIAlertNotifyContainer
  {
    private List<UIAlertNotifyBag> _alerts;

    private List<UIAlertNotifyBag> _notify;

    public void AddAlert(UIAlertNotifyBag alert)
    {
      if (_alerts == null)
      {
        _alerts = new List<UIAlertNotifyBag>();
      }
      _alerts.Add(alert);
    }

    public void AddNotify(UIAlertNotifyBag notify)
    {
      if (_notify == null)
      {
        _notify = new List<UIAlertNotifyBag>();
      }
      _notify.Add(notify);
    }

    public void Render(Page target)
    {
        // Render may run only once per page, because a second script with the same key would be
        // silently ignored.
        if (target.ClientScript.IsStartupScriptRegistered(typeof(UIAlertNotifyContainer), "script"))
        {
            throw new InvalidOperationException("UIAlertNotify script is already registered");
        }

        JQuery.RegisterClientScript(target);

        StringBuilder sb = new StringBuilder();

        if (_alerts != null)
        {
            for (var i = 0; i < _alerts.Count; i++)
            {
                // Alerts are queued before document ready, and imui.alerts.queue.process() shows
                // them in the order they were added.
                sb.Append(" imui.alerts.queue.items.push(");
                SwalRenderer.RenderJObject(_alerts[i], sb);
                sb.Append(");");
            }
        }

        sb.Append("$(document).ready(function() {");
        sb.Append("  imui.alerts.queue.process(); ");

        if (_notify != null)
        {
            for (var i = 0; i < _notify.Count; i++)
            {
                NotyfRenderer.RenderJObject(_notify[i], sb);
            }
        }

        sb.Append("});"); //-- end script

        // true wraps the text in script tags.
        target.ClientScript.RegisterStartupScript(typeof(UIAlertNotifyContainer), "script", sb.ToString(), true);
    }
  }
}
