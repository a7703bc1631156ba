using System;
using System.Web;
using cz.belletix.util;

namespace cz.ZentaVia.Web.AspNet
{
  /// <summary>
  /// Pomocni trida pro getter lokaliacniho kontextu uvibrajiciho pozadavek
  /// </summary>
  public static class RequestLocalizationContextFactory
  {
    /// <summary>
    /// A private object key cannot collide with any string key other code puts in
    /// HttpContext.Items.
    /// </summary>
    private static object _requestItemsKey = new object();

    /// <summary>
    /// Uvolni lokalizacni kontext z aktualniho pozadavku, pokud documentsoval
    /// </summary>
    public static void ClearContext()
    {
      HttpContext.Current.Items.Remove(_requestItemsKey);
    }

    [Obsolete("ILanguage is deprecated")]
    public static ILanguage GetContextLegacy(Func<string> getLanguageIsoCode)
    {
      // Only a RequestLocalizationContext is ever stored, and it implements ILanguage, so this
      // cast does not yield null for contexts created here.
      return GetContext(getLanguageIsoCode) as ILanguage;
    }

    /// <summary>
    /// Va pripade, ze knihovna jeste nema request kontext pro dany pozadavek tedy nema v
    /// request storage lngContext, pokusi se zadany metodu getLanguageCode
    /// a pro ziskany language kod napoji lokalizacni kontext z knihovny lokalizacnich kontextu
    /// a ulozi si ho do request kontextu a vrati ho
    /// </summary>
    /// <param name="getLanguageIsoCode"></param>
    /// <exception cref="InvalidOperationException">Pokud je jazykovy kod prazdny spusti tuto vyjimku</exception>
    /// <returns></returns>
    public static ILocalizationContext GetContext(Func<string> getLanguageIsoCode)
    {
      ILocalizationContext lngContext = (ILocalizationContext)HttpContext.Current.Items[_requestItemsKey];
      // The language delegate runs only on the first call in a request; later calls get the stored
      // context even if the language would now differ, until ClearContext is called.
      if (lngContext == null)
      {
        String langCode = getLanguageIsoCode();

        if (String.IsNullOrEmpty(langCode))
          throw new InvalidOperationException("Request language code is not set");

        // Failures surface as ApplicationException from the library and nothing is stored, so the
        // next call in the request tries again.
        LocalizationContext baseLngContext = LocalizationLibrary.GetContext(langCode);
        lngContext = new RequestLocalizationContext(baseLngContext);
        HttpContext.Current.Items[_requestItemsKey] = lngContext;
      }
      return lngContext;
    }
  }
}
