using System;
using System.Collections.Generic;
using System.Threading;
using System.Xml.XPath;
using cz.belletix.util;

namespace cz.ZentaVia.Web.AspNet
{
  /// <summary>
  /// Lokalizacni kontext jednoho jazyka: texty jazykoveho souboru /lng/section/key nactene do
  /// slovniku po sekcich, klice sekci i textu malymi pismeny
  /// </summary>
  public class LocalizationContext : Language
  {
    private readonly bool _debugMode;
    private Dictionary<string, Dictionary<string, string>> _sections = new Dictionary<string, Dictionary<string, string>>();

    /// <param name="language">Jazykovy kod, napr. cs-CZ</param>
    /// <param name="debugMode">Chybejici texty ukazuji sekci i klic</param>
    public LocalizationContext(string language, bool debugMode)
      : base(language)
    {
      _debugMode = debugMode;
    }

    /// <summary>
    /// Nacte jazykovy soubor; pri chybe (napr. soubor prave zapisovany) zkousi znovu
    /// </summary>
    /// <param name="fileName">Jazykovy soubor</param>
    /// <param name="retryCount">Pocet dalsich pokusu po chybe</param>
    /// <param name="retryDelay">Prodleva mezi pokusy v ms</param>
    public void LoadXml(string fileName, int retryCount, int retryDelay)
    {
      for (int attempt = 0; ; attempt++)
      {
        try
        {
          Load(fileName);
          _sections = ReadSections(Navigator);
          return;
        }
        catch (Exception)
        {
          if (attempt >= retryCount) throw;
          Thread.Sleep(retryDelay);
        }
      }
    }

    private static Dictionary<string, Dictionary<string, string>> ReadSections(XPathNavigator navigator)
    {
      Dictionary<string, Dictionary<string, string>> sections = new Dictionary<string, Dictionary<string, string>>();
      foreach (XPathNavigator sectionNode in navigator.Select("/lng/*"))
      {
        Dictionary<string, string> texts;
        string section = sectionNode.LocalName.ToLower();
        if (!sections.TryGetValue(section, out texts))
          sections.Add(section, texts = new Dictionary<string, string>());
        foreach (XPathNavigator keyNode in sectionNode.SelectChildren(XPathNodeType.Element))
        {
          string key = keyNode.LocalName.ToLower();
          // The first text of a key wins and an empty text counts as missing, as in Language.
          if (keyNode.Value.Length > 0 && !texts.ContainsKey(key))
            texts.Add(key, keyNode.Value);
        }
      }
      return sections;
    }

    /// <summary>
    /// Vraci slovnik textu sekce (klice malymi pismeny), null pokud sekce neexistuje
    /// </summary>
    public Dictionary<string, string> GetSectionDictionary(string section)
    {
      Dictionary<string, string> texts;
      _sections.TryGetValue(section.ToLower(), out texts);
      return texts;
    }

    /// <summary>
    /// Text zobrazeny misto chybejiciho klice
    /// </summary>
    public string GetMissingKeyText(string section, string key)
    {
      return _debugMode ? "[" + section + "/" + key + "]" : "[" + key + "]";
    }
  }
}
