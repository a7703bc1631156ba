/*
 * Implements the same language interfaces without a file. Every lookup returns "[section/key]", so
 * a page shows which section and key each text would come from. It splits "section|key" keys and
 * fills controls and DataGrid headers the same way Language does, and it always reports Czech
 * codes.
 */
using System.Web.UI.WebControls;

namespace cz.belletix.util
{
    public class LanguageDebugProxy : ILanguage, ILocalizationContext
    {

        /// <summary>
        /// ("menu", "save") and (any section, "menu|save") both give "[menu/save]". Unlike
        /// Language, a blank key is not turned into null.
        /// </summary>
        public string GetText(string section, string key)
        {
            int secStartIndex = key.IndexOf('|');
            if (secStartIndex > 0)
            {
                section = key.Substring(0, secStartIndex);
                key = key.Substring(++secStartIndex);
            }

            return "[" + section + "/" + key + "]";
        }

        public void GetTextForControls(string section, params WebControl[] controls)
        {
            if (controls == null) { return; }

            foreach (WebControl control in controls)
            {
                Label lbl = control as Label;
                if (lbl != null)
                {
                    lbl.Text = GetText(section, lbl.ID.ToLower());
                    continue;
                }

                Button btn = control as Button;
                if (btn != null)
                {
                    btn.Text = GetText(section, btn.ID.ToLower());
                    continue;
                }

                CheckBox chb = control as CheckBox;
                if (chb != null)
                {
                    chb.Text = GetText(section, chb.ID.ToLower());
                    continue;
                }

                HyperLink lnk = control as HyperLink;
                if (lnk != null)
                {
                    lnk.Text = GetText(section, lnk.ID.ToLower());
                    continue;
                }

                LinkButton lb = control as LinkButton;
                if (lb != null)
                {
                    lb.Text = GetText(section, lb.ID.ToLower());
                    continue;
                }
            }
        }

        /// <summary>
        /// Header texts are replaced by their bracketed keys, so calling this twice nests the
        /// brackets: "Name" becomes "[s/name]" and then "[s/[s/name]]".
        /// </summary>
        public void GetTextForControls(string section, System.Web.UI.WebControls.DataGridColumnCollection columns)
        {
            if (columns == null) { return; }

            foreach (DataGridColumn col in columns)
            {
                col.HeaderText = GetText(section, col.HeaderText.ToLower());
            }
        }

        public string LanguageCodeISO
        {
            get { return "cs"; }
        }

        public string LanguageCodeFull
        {
            get { return "cs-cz"; }
        }
    }
}
