/*
 * An image whose only localized text is its tooltip, looked up by a key used exactly as set;
 * without a key, Localize and getLanguageKeys do nothing.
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
    public class lngImage : Image, ILocalizable
    {
        public lngImage() : base() { }
        private String _lngToolTipKey;

        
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

        /// <summary>
        /// Only ToolTip changes; the image URL and alternate text stay as they are.
        /// </summary>
        public void Localize(ILocalizationContext lng, String section)
        {
            if (_lngToolTipKey != null)
                this.ToolTip = lng.GetText(section, _lngToolTipKey);
        }

        public void getLanguageKeys(LanguageKeyList list)
        {
            if (_lngToolTipKey != null)
                list.Add(_lngToolTipKey, this.ToolTip);
        }


    }
}
