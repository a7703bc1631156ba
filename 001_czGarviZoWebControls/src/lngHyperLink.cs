/*
 * A hyperlink whose text and optional tooltip come from an ILocalizationContext; the text key
 * defaults to the lower-cased ID, while the tooltip key is used exactly as given.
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
    public class lngHyperLink : HyperLink, ILocalizable
    {
        private String _lngKey;
        private String _lngToolTipKey;

        [Category("Localization"), DefaultValue("")]
        public String lngKey
        {
            get
            {
                // ID must be set when no key was assigned, because the lower-cased ID then serves
                // as the key.
                if (_lngKey == null) return this.ID.ToLower();
                else return _lngKey;
            }

            set
            {
                // A non-null key is lower-cased; null restores the ID fallback.
                if (value != null) _lngKey = value.ToLower(); else _lngKey = value;
            }

        }

        [Category("Localization"), DefaultValue("")]
        public String lngToolTipKey
        {
            get
            {
                return _lngToolTipKey;
            }
            set
            {
                _lngToolTipKey = value;
            }
        }

        public void Localize(ILocalizationContext lng, String section)
        {
            this.Text = lng.GetText(section, this.lngKey);
            // The tooltip is localized only when a tooltip key is set.
            if (_lngToolTipKey != null)
                this.ToolTip = lng.GetText(section, _lngToolTipKey);
        }

        public void getLanguageKeys(LanguageKeyList list)
        {
            // The reported texts are the current values, so before Localize they are the texts
            // from the markup.
            list.Add(this.lngKey, this.Text);

            if (_lngToolTipKey != null)
                list.Add(_lngToolTipKey, this.ToolTip);
        }


    }
}
