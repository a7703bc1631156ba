/*
 * Shows a checkbox that can be edited only when the page implements IFormPage and reports edit
 * mode. Otherwise it writes a fixed text for the checked or unchecked state and keeps the value in
 * the posted form through a hidden field. Its caption and both state texts can be replaced from a
 * localization context using lower-cased keys, and getLanguageKeys reports the same keys with
 * their current texts.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using cz.belletix.util;

namespace cz.GarviZo.WebControls.Forms
{
  public class FormCheckBox : CheckBox, ILocalizable
  {
    private string _checkedText = "Ano";
    private string _uncheckedText = "Ne";

    private string _lngKey;
    [System.ComponentModel.Category("Localization"), System.ComponentModel.DefaultValue("")]
    public string lngKey
    {
      get
      {
        // With no explicit key the lower-cased ID is used, so a control with ID "Agree" localizes
        // under "agree". The result is null only when ID is null too.
        if (_lngKey == null) return (this.ID != null) ? this.ID.ToLower() : null;
        return _lngKey;
      }
      set { _lngKey = (value != null) ? value.ToLower() : null; }
    }

    private string _lngCheckedKey;
    [System.ComponentModel.Category("Localization"), System.ComponentModel.DefaultValue("")]
    public string lngCheckedKey
    {
      get { return _lngCheckedKey; }
      set { _lngCheckedKey = (value != null) ? value.ToLower() : null; }
    }

    private string _lngUnCheckedKey;
    [System.ComponentModel.Category("Localization"), System.ComponentModel.DefaultValue("")]
    public string lngUnCheckedKey
    {
      get { return _lngUnCheckedKey; }
      set { _lngUnCheckedKey = (value != null) ? value.ToLower() : null; }
    }


    public string CheckedText
    {
      get { return _checkedText; }
      set { _checkedText = value; }
    }

    public string UnCheckedText
    {
      get { return _uncheckedText; }
      set { _uncheckedText = value; }
    }

    protected override void OnInit(EventArgs e)
    {
      base.OnInit(e);
    }

    /// <summary>
    /// Outside edit mode no input is rendered. A hidden field named with UniqueID carries "on" for
    /// a checked box and no value otherwise, so the posted form still holds the state. The state
    /// texts are then written as is, so they may contain markup.
    /// </summary>
    protected override void Render(HtmlTextWriter writer)
    {
      // regular rendering
      if (Page is IFormPage && ((IFormPage)Page).IsEditMode)
      {
        base.Render(writer);
        return;
      }

      // display non editable version
      Page.ClientScript.RegisterHiddenField(UniqueID, Checked ? "on" : null);
      if (Checked) writer.Write(_checkedText);
      else writer.Write(_uncheckedText);
    }


    #region ILocalizable Members

    public void Localize(ILocalizationContext lng, string section)
    {
      if (!string.IsNullOrEmpty(lngKey)) Text = lng.GetText(section, lngKey);
      // The state texts are replaced only when their keys were set; otherwise the CheckedText and
      // UnCheckedText values stay.
      if (_lngUnCheckedKey != null) _uncheckedText = lng.GetText(section, _lngUnCheckedKey);
      if (_lngCheckedKey != null) _checkedText = lng.GetText(section, _lngCheckedKey);
    }

    public void getLanguageKeys(LanguageKeyList list)
    {
      // Each key is paired with the text it currently yields, so untranslated defaults can be
      // collected.
      if (!string.IsNullOrEmpty(lngKey)) list.Add(lngKey, Text);
      if (_lngCheckedKey != null) list.Add(_lngCheckedKey, CheckedText);
      if (_lngUnCheckedKey != null) list.Add(_lngUnCheckedKey, UnCheckedText);
    }
    #endregion
  }
}
