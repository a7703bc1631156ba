/*
 * Renders a drop-down that can be used only in IFormPage edit mode. Otherwise it writes the
 * selected item's HTML-encoded text in a span, falling back to StaticText when the list is empty
 * or the selection sits on DefaultItemIndex.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using cz.belletix.util;

namespace cz.GarviZo.WebControls.Forms
{
  public class FormDropDownList : htDropDownList
  {
    #region Fields

    private int _defaultItemIndex = -1;

    /// <summary>
    /// Gets or sets a value of index, which cannot be rendered
    /// </summary>
    [System.ComponentModel.Category("Appearance"),
      System.ComponentModel.DefaultValue(-1)]
    public int DefaultItemIndex
    {
      get { return _defaultItemIndex; }
      set { _defaultItemIndex = value; }
    }


    private bool _isEdit;
    private string _staticText;

    /// <summary>
    /// used for rendering
    /// </summary>
    public string StaticText
    {
      get
      {
        // if data present, take it
        object text = ViewState["text"];
        // The ViewState value wins over the field, so a text set in an earlier request survives
        // postbacks.
        if (text != null) _staticText = (string)text;
        return _staticText;
      }
      set
      {
        ViewState["text"] = value;
        _staticText = value;
      }
    }
    #endregion

    #region Methods

    protected override void OnPreRender(EventArgs e)
    {
      if (Page is IFormPage) _isEdit = ((IFormPage)Page).IsEditMode; 
      else _isEdit = false;
      base.OnPreRender(e);
    }

    protected override void Render(HtmlTextWriter writer)
    {
      if (!_isEdit)
      {
        // With DefaultItemIndex 0 and a placeholder item at index 0, selecting the placeholder
        // shows StaticText, or a non-breaking space when StaticText is empty.
        if (this.Items.Count <= 0 || this.SelectedIndex == _defaultItemIndex)
        {
          if (string.IsNullOrEmpty(StaticText)) writer.Write("<span>&nbsp;</span>");
          else writer.Write("<span>{0}</span>", StaticText);
          
        }
        else writer.Write("<span>{0}</span>", HttpUtility.HtmlEncode(this.SelectedItem.Text));
        return;
      } 

      // dymamic
      base.Render(writer); 
    }
    #endregion
  }
}
