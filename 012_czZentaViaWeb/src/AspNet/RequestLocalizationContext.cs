/*
 * Wraps one shared LocalizationContext for a single request and translates keys through it. It
 * caches the dictionary of the last section used and the translation of the last key, so repeated
 * lookups in the same section skip both fetches. Legacy ILanguage members forward unchanged to the
 * base context.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections.Generic;
using System.Web;
using cz.belletix.util;

namespace cz.ZentaVia.Web.AspNet
{
  /// <summary>
  /// Lokalizacni kontext azivajici jania pri prekladani v ramci spravneho requestu
  /// </summary>
  public class RequestLocalizationContext : ILocalizationContext, ILanguage
  {
    LocalizationContext _baseContext;

    string _lastSection;
    string _lastCode;
    /// <summary>
    /// Dictionary of _lastSection as returned by the base context; null when that section is
    /// missing.
    /// </summary>
    Dictionary<string, string> _lastDictionary;
    string _lastTranslation = String.Empty;

    /// <summary>
    /// Konstruuje request kontext
    /// </summary>
    /// <param name="baseContext"></param>
    public RequestLocalizationContext(LocalizationContext baseContext)
    {
      _baseContext = baseContext;
    }

    /// <summary>
    /// Jazykovy kod request kontextu ISO
    /// </summary>
    public string LanguageCodeISO
    {
      get { return _baseContext.LanguageCodeISO; }
    }

    /// <summary>
    /// Vraci text pro zadany klic dane sekce lokalizacniho kontextu
    /// </summary>
    /// <param name="section"></param>
    /// <param name="code"></param>
    /// <returns></returns>
    public string GetText(string section, string code)
    {
      if (String.IsNullOrEmpty(code))
        return String.Empty;

      // A code such as "menu|home" overrides the section to "menu" and the key to "home". A
      // leading '|' (position 0) is not split.
      int position = code.IndexOf( '|');
      if( position > 0 )
      {
        section = code.Substring( 0, position );
        code = code.Substring( position + 1 );
      }
      
      section = section.ToLower();
    
      if (!string.Equals(section, _lastSection))
      {
        _lastDictionary = _baseContext.GetSectionDictionary(section);
        _lastSection = section;
        // Clearing the cached key stops a key of the same name from returning the previous
        // section's translation.
        _lastCode = null;
      }

      // Nothing is cached for a missing section, so each call asks the base context again.
      if (_lastDictionary == null)
        return _baseContext.GetMissingKeyText(section, code);

      code = code.ToLower();    
      if (String.Equals(code, _lastCode))
        return _lastTranslation;

      // On a miss the out parameter is overwritten, and the missing-key text becomes the cached
      // translation.
      if (!_lastDictionary.TryGetValue(code.ToLower(), out _lastTranslation))
        _lastTranslation = _baseContext.GetMissingKeyText(section, code);

      _lastCode = code;

      return _lastTranslation;
    }

    #region legacy implementation of ILanguage interface

    string ILanguage.LanguageCodeFull
    {
      get { return ((ILanguage)_baseContext).LanguageCodeFull; }
    }

    void ILanguage.GetTextForControls(string section, params WebControl[] controls)
    {
      ((ILanguage)_baseContext).GetTextForControls(section, controls);
    }

    void ILanguage.GetTextForControls(string section, DataGridColumnCollection columns)
    {
      ((ILanguage)_baseContext).GetTextForControls(section, columns);
    }

    #endregion
  }
}
