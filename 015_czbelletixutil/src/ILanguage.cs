/*
 * Localized text lookup by section and code; ILanguage adds a full language code and fills texts
 * for web controls or DataGrid columns from a section.
 */
using System.Web.UI.WebControls;

namespace cz.belletix.util
{
    public interface ILocalizationContext
    {
        string GetText(string section, string code);

        string LanguageCodeISO { get; }
    }

    public interface ILanguage: ILocalizationContext
    {
        string LanguageCodeFull { get; }

        void GetTextForControls(string section, params WebControl[] controls);
        void GetTextForControls(string section, DataGridColumnCollection columns);
    }
}
