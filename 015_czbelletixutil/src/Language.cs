/*
 * Loads one XML language file and returns texts stored at /lng/section/key, and fills the Text of
 * web controls and DataGrid headers from it. Load must succeed before lookups return file texts.
 * Until then, or after a failed Load, every lookup of a non-blank key returns the key in brackets.
 * A key may carry its own section as "section|key". The language code passed to the constructor is
 * only stored and lowercased; it does not pick the file.
 */
using System;
using System.IO;
using System.Web.UI.WebControls;
using System.Xml;
using System.Xml.XPath;

namespace cz.belletix.util
{
    public class Language : ILanguage, ILocalizationContext
    {
        private XPathDocument _doc;
        private XPathNavigator _navigator;

        #region fieds
        public string LanguageCodeFull { get; private set; }
        public string LanguageCodeISO { get; private set; }
        public string FileName
        {
            get { return _fileName; }
        }

        /// <summary>
        /// The loaded file, null when none is loaded.
        /// </summary>
        protected XPathNavigator Navigator
        {
            get { return _navigator; }
        }
        #endregion

        #region vars
        private string _fileName = string.Empty;
        #endregion


        /// <summary>
        /// lngCode must have at least two characters or Substring throws; "cs-CZ" gives the full
        /// code "cs-cz" and the ISO code "cs".
        /// </summary>
        public Language(string lngCode)
        {
            if (string.IsNullOrEmpty(lngCode))
                throw new ArgumentNullException("lngCode");

            LanguageCodeFull = lngCode.ToLower();
            LanguageCodeISO = LanguageCodeFull.Substring(0, 2).ToLower();
        }

        ~Language()
        {
            _doc = null;
            _navigator = null;
        }


        /// <summary>
        /// Any failure clears the document and the navigator, dropping a previously loaded file,
        /// and rethrows the error wrapped with the file name. DTDs are parsed with no XmlResolver,
        /// so external references in them are not fetched.
        /// </summary>
        public void Load(string fileName)
        {
            try
            {
                StreamReader strc = new StreamReader(fileName);
                XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Parse, XmlResolver = null };
                using (XmlReader reader = XmlReader.Create(strc, settings))
                {
                    _doc = new XPathDocument(reader);
                }
                strc.Close();

                _navigator = _doc.CreateNavigator();
            }
            catch (Exception ex)
            {
                _doc = null;
                _navigator = null;
                throw new Exception(string.Format("Nastala chyba pri nahravani jaz. souboru ({0})", fileName), ex);
            }
        }

        /// <summary>
        /// A blank key returns null. A '|' after at least one character overrides section:
        /// "menu|save" looks up section "menu" with key "save", and a missing entry returns
        /// "[save]".
        /// </summary>
        public string GetText(string section, string key)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                return null;
            }

            int secStartIndex = key.IndexOf('|');
            if (secStartIndex > 0)
            {
                section = key.Substring(0, secStartIndex);
                key = key.Substring(++secStartIndex);
            }

            string result = SelectXPath(section, key);
            if (string.IsNullOrEmpty(result))
            {
                return "[" + key + "]";
            }
            return result;
        }

        /// <summary>
        /// Each control's lowercased ID is the key. The type tests run in this order and the first
        /// match wins, so a RadioButton, which derives from CheckBox, is handled by the CheckBox
        /// branch. Controls of any other type are left unchanged.
        /// </summary>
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
        /// The current header text, lowercased, is the key and is overwritten with the result, so a
        /// second call looks up the already translated text.
        /// </summary>
        public void GetTextForControls(string section, DataGridColumnCollection columns)
        {
            if (columns == null) { return; }

            foreach (DataGridColumn col in columns)
            {
                col.HeaderText = GetText(section, col.HeaderText.ToLower());
            }
        }

        /// <summary>
        /// Section and key are put into the XPath expression as given, and the first matching
        /// node's string value is returned; no matching node gives an empty string. An empty
        /// section throws ArgumentException before the try, so only Select failures are wrapped
        /// with the expression.
        /// </summary>
        private string SelectXPath(string section, string key)
        {
            if (_navigator == null)
                return string.Empty;

            if (key.Length <= 0)
                return string.Empty;

            if (section.Length <= 0)
                throw new ArgumentException("Nebyla specifikovana sekce jazykoveho souboru", "section");

            string expression = string.Format("/lng/{0}/{1}", section, key);

            try
            {
                XPathNodeIterator iterator = _navigator.Select(expression);

                if (iterator == null)
                    return string.Empty;

                if (iterator.Count <= 0)
                    return string.Empty;

                iterator.MoveNext();

                return iterator.Current.Value;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("Nastala chyba pri zpracovavani XPath vyrazu: '{0}', section: '{1}', key: '{2}'", expression, section, key), ex);
            }
        }
    }
}
