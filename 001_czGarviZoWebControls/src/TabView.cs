/*
 * Renders a MultiView as a tab strip plus a content area. Each view becomes a cell in a one-row
 * table, placed above or below the active view's content according to DisplayType. Tab links post
 * back to this control with the view's index, and RaisePostBackEvent makes that view active; a tab
 * with NavigateUrl links there instead. TabPanel views supply the caption, CSS class, enabled
 * state and client script, and any other view gets a numbered caption.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using cz.belletix.util;
using System.Web.UI.Design.WebControls;

namespace cz.GarviZo.WebControls
{
  public class TabView : MultiView, IPostBackEventHandler
  {
    #region Enums

    public enum eDisabledTabMode { Disabled, Hidden }
    public enum eDisplayType { HorizontalTop, HorizontalBottom }

    #endregion

    #region Fields

    private eDisplayType _displayType;
    /// <summary>
    /// By default a disabled tab is shown as plain text rather than hidden.
    /// </summary>
    private eDisabledTabMode _displayTabMode = eDisabledTabMode.Disabled;
    private string _cssClass;
    private Unit _width;
    private Unit _height;

    #endregion


    #region Properties

    [System.ComponentModel.Category("Appearance"),
    System.ComponentModel.DefaultValue("")]
    public string CssClass
    {
      get { return _cssClass; }
      set { _cssClass = value; }
    }

    [System.ComponentModel.Category("Appearance"),
    System.ComponentModel.DefaultValue("")]
    public Unit Width
    {
      get { return _width; }
      set { _width = value; }
    }

    [System.ComponentModel.Category("Appearance"),
    System.ComponentModel.DefaultValue("")]
    public Unit Height
    {
      get { return _height; }
      set { _height = value; }
    }

    /// <summary>
    /// Display mode
    /// </summary>
    [System.ComponentModel.Category("Tabs"),
    System.ComponentModel.DefaultValue(eDisplayType.HorizontalTop)]
    public eDisplayType DisplayType
    {
      get { return _displayType; }
      set { _displayType = value; }
    }

    /// <summary>
    /// Mode of tabs marked as invisible.
    /// </summary>
    [System.ComponentModel.Category("Tabs"),
    System.ComponentModel.DefaultValue(eDisabledTabMode.Disabled)]
    public eDisabledTabMode DisabledTabMode
    {
      get { return _displayTabMode; }
      set { _displayTabMode = value; }
    }


    private bool _activeTabStatic = true;
    /// <summary>
    /// Gets or seta value if active tab is rendered as link or just plain text. Default is plain text hodnota - statický text. Výchozí hodnota je statický text.
    /// </summary>
    [System.ComponentModel.Category("Tabs"),
    System.ComponentModel.DefaultValue(true)]
    public bool ActiveTabStatic
    {
      get { return _activeTabStatic; }
      set { _activeTabStatic = value; }
    }

    #endregion


    private void RenderTabs(HtmlTextWriter writer)
    {
      // BEGIN - "tabs"
      writer.AddAttribute(HtmlTextWriterAttribute.Class, "tabs");
      writer.RenderBeginTag(HtmlTextWriterTag.Div);
      // The vertical alignment keeps the tabs against the content: bottom when the strip sits
      // above it, top when below.
      writer.Write("<table cellspacing=\"0\" cellpadding=\"0\" border=\"0\"><tr valign=\"{0}\">", DisplayType == eDisplayType.HorizontalTop ? "bottom" : "top");
      for (int i = 0; i < Views.Count; i++)
      {
        TabPanel tab = Views[i] as TabPanel;
        string caption = (tab != null) ? tab.Caption : null;
        // Numbering starts at 1, so a third view without a caption shows "Tab 3".
        if (string.IsNullOrEmpty(caption)) caption = string.Format("Tab {0}", (i + 1));

        // render tric
        string triClass = (tab == null || string.IsNullOrEmpty(tab.CssClass)) ? null : string.Format(" class=\"{0}\"", tab.CssClass);
        // is Active?
        if (i == this.ActiveViewIndex && _activeTabStatic) writer.Write(string.Format("<td{1}><div class=\"active\" id=\"{2}\">{0}</div></td>", caption, triClass, Views[i].ClientID));
        else
        {
          // is Disabled?
          if (tab != null && !tab.Enabled)
          {
            // Hidden mode leaves out the cell entirely. Disabled mode writes the caption in a div
            // with class "disabled" and no link. The active tab is checked before this, so an
            // active disabled tab still shows as active when ActiveTabStatic is true.
            if (DisabledTabMode != eDisabledTabMode.Disabled) continue;
            writer.Write(string.Format("<td{1}><div class=\"disabled\">{0}</div></td>", caption, triClass));
            continue;
          }

          string clientClick;
          string postLink = null;
          // Without NavigateUrl, href does nothing and onclick runs OnClientClick, ended with "; "
          // when it lacks a semicolon, then a postback whose argument is the tab index. For
          // example, "save()" on tab 2 yields onclick="save(); __doPostBack(...,'2')".
          if (tab == null || string.IsNullOrEmpty(tab.NavigateUrl))
          {
            clientClick = "javascript:void(0);";
            postLink = " onclick=\"";
            if (tab != null && !string.IsNullOrEmpty(tab.OnClientClick)) postLink += tab.OnClientClick + (tab.OnClientClick.TrimEnd().EndsWith(";") ? " " : "; ");
            postLink += Page.ClientScript.GetPostBackEventReference(this, i.ToString());
            postLink += "\"";
          }
          else clientClick = tab.NavigateUrl;

          // normal
          string cssClass = (i == this.ActiveViewIndex) ? " class=\"active\"" : string.Empty;
          // The active tab reaches this point only when ActiveTabStatic is false, and is then
          // drawn as a link with class "active". Each link's id is its view's ClientID.
          writer.Write(string.Format("<td{3}><a{4} id=\"{5}\" href=\"{0}\"{2}>{1}</a></td>",
            clientClick, caption, postLink, triClass, cssClass, Views[i].ClientID));
        }
      }
      writer.Write("</tr></table>");
      writer.RenderEndTag();
      // END - "tabs"
    }


    protected override void Render(HtmlTextWriter writer)
    {
      writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
      if (!string.IsNullOrEmpty(_cssClass)) writer.AddAttribute(HtmlTextWriterAttribute.Class, _cssClass);
      if (!_width.IsEmpty) writer.AddStyleAttribute(HtmlTextWriterStyle.Width, _width.ToString());
      if (!_height.IsEmpty) writer.AddStyleAttribute(HtmlTextWriterStyle.Height, _height.ToString());
      writer.RenderBeginTag(HtmlTextWriterTag.Div);

      // A view other than a TabPanel has no CSS class; no active view (-1) throws here.
      TabPanel activeTab = Views[this.ActiveViewIndex] as TabPanel;
      // The content div gets "content" plus the active tab's class, so class "orders" gives
      // "content orders".
      string cssTabClass = (activeTab != null) ? activeTab.CssClass : null;
      string contentCssClass = !string.IsNullOrEmpty(cssTabClass) ? "content " + cssTabClass : "content";

      // TabTop variant
      if (DisplayType == eDisplayType.HorizontalTop) RenderTabs(writer);

      // BEGIN - "panel"
      writer.AddAttribute(HtmlTextWriterAttribute.Class, contentCssClass);
      writer.RenderBeginTag(HtmlTextWriterTag.Div);
      // base.Render writes only the active view, inside the content div.
      base.Render(writer);
      writer.RenderEndTag();
      // END - "panel"

      // TabBottom variant
      if (DisplayType == eDisplayType.HorizontalBottom) RenderTabs(writer);

      // close div
      writer.RenderEndTag();
    }

    public void RaisePostBackEvent(string eventArgument)
    {
      int id;
      // Non-numeric arguments map to -1 and are ignored, which leaves the active view unchanged.
      // Any other number becomes ActiveViewIndex.
      if (!int.TryParse(eventArgument, out id)) id = -1;
      if (id >= 0) ActiveViewIndex = id;
    }

  }
}
