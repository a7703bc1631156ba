/*
 * Contract for controls that localize themselves from a section and list their language keys.
 */
using cz.belletix.util;

namespace cz.GarviZo.WebControls
{
	public interface ILocalizable
	{
		void Localize(ILocalizationContext cntx,string section);
		void getLanguageKeys(LanguageKeyList keys);
	}
}
