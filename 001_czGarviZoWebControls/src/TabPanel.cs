/*
 * One tab of a TabView. It is a View that carries the caption, link target, CSS class, enabled
 * flag and client click script that TabView reads when it renders the tab strip. Most values are
 * kept in ViewState with a copy in a field, and the getters prefer ViewState, so settings from an
 * earlier request survive postbacks. Caption can be filled from a localization context under a
 * lower-cased key that defaults to the ID.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using cz.belletix.util;

namespace cz.GarviZo.WebControls
{
  public class TabPanel : View, ILocalizable
  {
    private string _caption;
    private string _navigateUrl;
    private string _cssClass;
    private bool _enabled = true;
    private string _lngKey;

    [System.ComponentModel.Category("Appearance"),
      System.ComponentModel.DefaultValue(true)]
    public bool Enabled
    {
      // Until the value is set, the field's default of true is returned; once set, the ViewState
      // value is copied back into the field.
      get
      {
        object val = ViewState["enabled"];
        if (val == null) return _enabled;
        else
        {
          _enabled = (bool)val;
          return _enabled;
        }
      }
      set
      {
        ViewState["enabled"] = value;
        _enabled = value;
      }
    }

    [System.ComponentModel.Category("Appearance"),
    System.ComponentModel.DefaultValue((string)null)]
    public string CssClass
    {
      get
      {
        // ViewState is read only while the field is null, and an empty string is cached when
        // nothing is stored. With ViewState disabled, an unset class stays null.
        if (EnableViewState && _cssClass == null) _cssClass = (string)ViewState["css"] ?? string.Empty;
        return _cssClass;
      }
      set
      {
        _cssClass = value;
        if (EnableViewState) ViewState["css"] = value;
      }
    }

    [System.ComponentModel.Category("Appearance"), System.ComponentModel.DefaultValue("")]
    public string Caption
    {
      get
      {
        object val = ViewState["caption"];
        if (val != null) _caption = (string)val;
        return _caption;
      }
      set
      {
        _caption = value;
        ViewState["caption"] = value;
      }
    }

    [System.ComponentModel.Category("Navigation"), System.ComponentModel.DefaultValue("")]
    public string NavigateUrl
    {
      get
      {
        // if data present, take it
        object url = ViewState["url"];
        if (url != null) _navigateUrl = Convert.ToString(url);
        return _navigateUrl;
      }
      set
      {
        ViewState["url"] = value;
        _navigateUrl = value;
      }
    }

    /// <summary>
    /// Gets or sets a value, if not nulo, will be used as leading command which is appended to postback command
    /// </summary>
    [System.ComponentModel.Category("Appearance"), System.ComponentModel.DefaultValue("")]
    public string OnClientClick
    {
      // Kept only in ViewState, so it is null when unset, which TabView treats as no client
      // script.
      get { return (string)ViewState["cclick"]; }
      set { ViewState["cclick"] = value; }
    }

    [System.ComponentModel.Category("Localization"), System.ComponentModel.DefaultValue("")]
    public string lngKey
    {
      get
      {
        // For example, ID "TabOrders" localizes under "taborders".
        if (_lngKey == null) return this.ID.ToLower();
        return _lngKey;
      }
      set { _lngKey = (value != null) ? value.ToLower() : null; }
    }

    public void Localize(ILocalizationContext lng, string section)
    {
      // The translated text goes through the Caption setter, so it is also stored in ViewState.
      this.Caption = lng.GetText(section, this.lngKey);
    }

    public void getLanguageKeys(LanguageKeyList list)
    {
      list.Add(lngKey, Caption);
    }
  }
}
