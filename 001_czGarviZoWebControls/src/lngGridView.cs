/*
 * A grid view that localizes each column header by a key built from a prefix plus the header's
 * lower-cased text, and that styles the top pager cell from PagerTopStyle.
 */
using System;
using System.Web.UI.WebControls;
using cz.belletix.util;

namespace cz.GarviZo.WebControls
{
    public class lngGridView : GridView, ILocalizable
    {
        private String _lngKey;
        private TableItemStyle _pagerTopStyle;

        [System.ComponentModel.Category("Localization"), System.ComponentModel.DefaultValue("")]
        public String lngKey
        {
            get
            {
                // When unset, the prefix is empty, so the keys are just the lower-cased header
                // texts.
                if (_lngKey == null)
                    return String.Empty;
                else
                    return _lngKey;
            }
            set
            {
                if (value != null) _lngKey = value.ToLower();
                else
                    _lngKey = value;
            }
        }

        public TableItemStyle PagerTopStyle
        {
            get
            {
                return _pagerTopStyle;
            }
            set
            {
                _pagerTopStyle = value;
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Only the CSS class of the first pager cell is copied, and only when a top pager row
            // exists and a style has been assigned.
            GridViewRow r = this.TopPagerRow;
            if (r != null && r.Cells[0] != null && this.PagerTopStyle != null)
                r.Cells[0].CssClass = this.PagerTopStyle.CssClass;
        }

        public void Localize(ILocalizationContext lng, String section) {
            foreach (DataControlField d in this.Columns) {
                // Example: prefix "orders_" and header "Date" give the key "orders_date". The
                // header is overwritten with the translation, so a second call would build its
                // keys from the translated text.
                d.HeaderText = lng.GetText(section, this.lngKey + d.HeaderText.ToLower());
            }
        }

        public void getLanguageKeys(LanguageKeyList list)
        {
            foreach (DataControlField d in this.Columns)
            {
                String key = this.lngKey + d.HeaderText.ToLower();
                // Keys are reported with a null text, unlike the other controls, which pass their
                // current text.
                list.Add(key, null);
            }
        }
    }
}
