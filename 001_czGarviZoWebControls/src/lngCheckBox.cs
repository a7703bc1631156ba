/*
 * A check box whose text and optional tooltip are filled from an ILocalizationContext by key, and
 * which can report those keys together with its current texts to build a language list.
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
    public class lngCheckBox : CheckBox, ILocalizable
    {
        private String _lngKey;
        private String _lngToolTipKey;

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
                if (value != null) _lngKey = value.ToLower(); else  _lngKey = value;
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
                // Unlike lngKey, this key is stored exactly as given, not lower-cased.
                _lngToolTipKey = value;            
            }
        }

        public void Localize(ILocalizationContext lng, String section)
        {
            this.Text = lng.GetText(section, this.lngKey);
            // A null tooltip key leaves ToolTip untouched, both here and in getLanguageKeys.
            if (_lngToolTipKey != null)
                this.ToolTip = lng.GetText(section, _lngToolTipKey);
        }

        public void getLanguageKeys(LanguageKeyList list)
        {
            // Pairs each key with its current text, so when called before Localize it reports the
            // texts from the markup.
            list.Add(this.lngKey, this.Text);

            if (_lngToolTipKey != null)
                list.Add(_lngToolTipKey, this.ToolTip);
        }


    }
}
