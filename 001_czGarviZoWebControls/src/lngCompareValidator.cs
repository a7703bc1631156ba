/*
 * A compare validator whose error message is looked up by a lower-cased key, which defaults to its
 * lower-cased ID.
 */
using System;
using System.Web;
using System.Web.UI;
using System.ComponentModel;
using System.Web.Security;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using cz.belletix.util;

namespace cz.GarviZo.WebControls
{
    public class lngCompareValidator : CompareValidator, ILocalizable
    {
        private String _lngKey;

        [Category("Localization"), DefaultValue("")]
        public String lngKey
        {
            get
            {
                // Without an explicit key, the lower-cased ID serves as the key, so ID must be set
                // in that case.
                if (_lngKey == null) return this.ID.ToLower();
                else return _lngKey;
            }
            set
            {
                if (value != null) _lngKey = value.ToLower(); else _lngKey = value;
            }
        }

        public void Localize(ILocalizationContext lng, String section)
        {
            // Replaces ErrorMessage outright; the validator's Text property is left alone.
            this.ErrorMessage = lng.GetText(section, this.lngKey);
        }

        public void getLanguageKeys(LanguageKeyList list)
        {
            list.Add(this.lngKey, this.ErrorMessage);
        }


    }
}
