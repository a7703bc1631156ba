/*
 * Extends the project's TextBox so that the text is shown read-only unless the page is an
 * IFormPage in edit mode. In that case it appears either as formatted HTML in a span or as the
 * normal input forced to ReadOnly. OnPreRender decides the mode and turns off the base class's
 * max-length script outside edit mode, and Render then picks the static format. Edit-mode
 * rendering and print handling are left to the base class.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using cz.belletix.util;

namespace cz.GarviZo.WebControls.Forms
{
  public class FormTextBox : TextBox
  {
    #region Enums
    public enum eStaticFormat { Generic, Currency, CustomFormatString, Hyperlink }
    public enum eDisplayMode { EditGeneric_ShowStatic, EditGeneric_ShowDisabled }
    #endregion


    #region Fields
    private eStaticFormat _staticFormat;
    private string _staticFormatData;
    private string _staticCssClass;

    /// <summary>
    /// Getting or setting mode of rendering control, when page mode isn't set to editable
    /// </summary>
    [System.ComponentModel.Category("Forms"),
    System.ComponentModel.Description("Display mode of control when page isn't in editable mode")]
    private eDisplayMode _displayMode;

    private bool _isEdit;
    #endregion


    #region Properties

    /// <summary>
    /// Mode of rendering.
    /// </summary>
    [System.ComponentModel.Category("Forms"),
    System.ComponentModel.Description("Mode of static text rendering (DisplayMode must be set to ShowStatic), currency code or formatstring is provided by passing StaticFormatData property")]
    public eStaticFormat StaticFormat
    {
      get { return _staticFormat; }
      set { _staticFormat = value; }
    }


    /// <summary>
    /// Data, depends on _staticFormat.
    /// </summary>
    [System.ComponentModel.Category("Forms"),
    System.ComponentModel.Description("Custom string data for CustomFormatString or for Currency as currencyCode")]
    public string StaticFormatData
    {
      get { return _staticFormatData; }
      set { _staticFormatData = value; }
    }

    /// <summary>
    /// CssClass, used for rendering static text.
    /// </summary>
    [System.ComponentModel.Category("Forms"),
    System.ComponentModel.Description("CssClass used for rendering static mode (f.e. label)")]
    public string StaticCssClass
    {
      get { return _staticCssClass; }
      set { _staticCssClass = value; }
    }
    #region DisplayMode

    public eDisplayMode DisplayMode
    {
      get { return _displayMode; }
      set { _displayMode = value; }
    }
    #endregion
    #endregion

    #region Methods

    protected override void OnPreRender(EventArgs e)
    {
      if (Page is IFormPage) _isEdit = ((IFormPage)Page).IsEditMode;
      else _isEdit = false;
      // turn off client script rendering
      _emitClientSideScript = _isEdit;

      // _emitClientSideScript must be set before this call, because the base OnPreRender reads it
      // to decide whether to register the max-length script.
      base.OnPreRender(e);

    }

    protected override void Render(HtmlTextWriter writer)
    {
      // static render
      if (!_isEdit)
      {
        if (_displayMode == eDisplayMode.EditGeneric_ShowStatic)
        {
          string stat = null;
          double val;
          // Generic has no case; like a branch whose condition fails, it leaves stat null so the
          // plain fallback below is used.
          switch (_staticFormat)
          {
            case eStaticFormat.Currency:
              // Text that doesn't parse as a double falls back to plain text; StaticFormatData is
              // passed on as the currency code.
              if (double.TryParse(this.Text, out val)) stat = Util.ConvertToMoneyWeb(val, _staticFormatData); break;
            case eStaticFormat.CustomFormatString:
              // The encoded text fills {0}. For example, format "<b>{0} kg</b>" with text "5<6"
              // gives "<b>5&lt;6 kg</b>". Empty format data falls back to plain text.
              if (!string.IsNullOrEmpty(_staticFormatData)) stat = string.Format(_staticFormatData, HttpUtility.HtmlEncode(this.Text)); break;
            case eStaticFormat.Hyperlink:
              // StaticFormatData goes verbatim into the opening tag after a space, so data
              // href="/a" with text "Go" gives <a href="/a">Go</a>. Without data a bare <a> is
              // written.
              stat = string.Format("<a{0}>{1}</a>", 
                string.IsNullOrEmpty(_staticFormatData) ? null : " " + _staticFormatData, HttpUtility.HtmlEncode(this.Text)); break;
          }
          // The fallback encodes the text and turns each CRLF into a line break, so "a\r\nb"
          // becomes "a<br />b".
          if (stat == null) stat = HttpUtility.HtmlEncode(Text).Replace("\r\n", "<br />");
          if (!string.IsNullOrEmpty(_staticCssClass)) writer.AddAttribute(HtmlTextWriterAttribute.Class, _staticCssClass);
          writer.RenderBeginTag(HtmlTextWriterTag.Span);
          writer.Write(stat);
          writer.RenderEndTag();
          return;
        }
        else
        {
          // ReadOnly is forced only for this render and then restored, so code that reads the
          // property later still sees the configured value.
          bool orgMode = this.ReadOnly;
          this.ReadOnly = true;
          base.Render(writer);
          this.ReadOnly = orgMode;
          return;
        }
      }

      // dymamic
      base.Render(writer); 
    }
    #endregion

  }



}
