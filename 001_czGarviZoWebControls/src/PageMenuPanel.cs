/*
 * Renders a panel whose children sit in a content div, followed by a clickable image bar that
 * shows or hides that div on the client. OnPreRender registers the togglePanel script once per
 * page, and RenderContents writes the markup whose ids (ClientID plus "_cnt" and "_img") the
 * script looks up. The collapse and expand image URLs live in ViewState, while the visible or
 * hidden state stays in the browser and is never posted to the server.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.SessionState;

namespace cz.GarviZo.WebControls
{
  public class PageMenuPanel : Panel
  {
    private string _contentCss;
    public string ContentCssClass
    {
      get { return _contentCss; }
      set { _contentCss = value; }
    }

    private string _collapserCss;
    public string CollapserCssClass
    {
      get { return _collapserCss; }
      set { _collapserCss = value; }
    }

    /// <summary>
    /// Because the key is shared, the script block is registered once, however many panels a page
    /// has.
    /// </summary>
    static string _jsScriptBlockKey = "IM_PageMenuPanel";

    [UrlProperty()]
    [Editor("System.Web.UI.Design.ImageUrlEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(System.Drawing.Design.UITypeEditor))]
    public string CollapseImageUrl
    {
      get
      {
        // Returns an empty string rather than null when nothing is set.
        return ((string)ViewState["collimgurl"]) ?? string.Empty;
      }
      set
      {
        ViewState["collimgurl"] = value;
      }
    }

    [UrlProperty()]
    [Editor("System.Web.UI.Design.ImageUrlEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(System.Drawing.Design.UITypeEditor))]
    public string ExpandImageUrl
    {
      get
      {
        return ((string)ViewState["expimgurl"]) ?? string.Empty;
      }
      set
      {
        ViewState["expimgurl"] = value;
      }
    }

    public PageMenuPanel() : base() { }

    private string getJavaScript()
    {
      StringBuilder sb = new StringBuilder(320);

      // togglePanel shows a hidden content div and sets the image to col, or hides a visible one
      // and sets the image to exp; starting from the default visible state, the first click
      // therefore hides the panel.
      sb.Append(" function togglePanel(id, col, exp) ");
      sb.Append(" { var pan = document.getElementById(id + '_cnt'); ");
      sb.Append(" if(pan.style.display == 'none') { pan.style.display = ''; document.getElementById(id + '_img').src = col; } ");
      sb.Append(" else { pan.style.display = 'none'; document.getElementById(id + '_img').src = exp; } } ");

      return sb.ToString();
    }


    protected override void OnPreRender(EventArgs e)
    {
      base.OnPreRender(e);
      if (!this.Page.ClientScript.IsClientScriptBlockRegistered(_jsScriptBlockKey))
      {
        // The final true makes the framework wrap the code in script tags.
        this.Page.ClientScript.RegisterClientScriptBlock(typeof(ClientScriptNS),
          _jsScriptBlockKey, this.getJavaScript(), true);
      }
    }

    protected override void RenderContents(HtmlTextWriter writer)
    {
      // Children render inside this div, and its id is what togglePanel looks up.
      writer.Write("<div id=\"{0}_cnt\"", this.ClientID);
      if (!string.IsNullOrEmpty(this._contentCss))
        writer.Write(" class=\"{0}\"", this._contentCss);
      writer.Write(">");

      base.RenderContents(writer);

      writer.Write("</div><div id=\"{0}_col\"", this.ClientID);
      if(!String.IsNullOrEmpty(this._collapserCss))
      writer.Write(" class=\"{0}\"", this._collapserCss);
      // The image starts with the collapse URL, matching the initially visible content.
      writer.Write("onclick=\"togglePanel('{0}','{1}','{2}');\"><img id=\"{0}_img\" src=\"{1}\" /></div>", this.ClientID, this.CollapseImageUrl, this.ExpandImageUrl);
    }
  }
}
