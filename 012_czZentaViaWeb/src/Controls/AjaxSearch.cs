/*
 * Renders a search box whose suggestions are fetched by a client-side AjaxSearch script from
 * SearchUrl, and reports the chosen item to the server. Child controls are built early in OnInit.
 * They are a text box, a hidden result list, a hidden link, a not-found panel and two hidden
 * fields for the selected ID and text. OnPreRender sizes the list and emits a per-instance startup
 * script whose positional arguments are filled from the control's properties. A postback built by
 * getPostBackJS comes back through RaisePostBackEvent and post_Command, which raise
 * SelectedItemChanged with the ID parsed from the hidden field.
 */
#region

using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using cz.belletix.util;
using cz.GarviZo.WebControls;
using TextBox = cz.GarviZo.WebControls.TextBox;
using cz.ZentaVia.Core;
using cz.ZentaVia.Web.Javascript;

#endregion

namespace cz.ZentaVia.Web.Controls
{
    /// <summary>
    /// Being a naming container gives each child a client ID prefixed with this control's ClientID,
    /// which the startup script's '#{0}_tbSearch' style selectors rely on. IPostBackEventHandler
    /// lets postbacks targeted at this control reach RaisePostBackEvent.
    /// </summary>
    public class AjaxSearch : Control, INamingContainer, IPostBackEventHandler, ILocalizable
    {
        /// <summary>
        /// Requested width, copied in CreateChildControls to the text box, the not-found label, the
        /// link and the list; an empty Unit leaves them unsized.
        /// </summary>
        private Unit _width;

        private bool _scrollable;

        private string _url;

        private int _resultCount = 20;

        private int _maxRowsCount = 20;

        private int _minTextLength = 3;

        private bool _autoPostBack;

        private bool _focusOnReset = true;

        private string _onChangeJS;

        /// <summary>
        /// Replaced with hidItemID.ClientID whenever CreateChildControls runs.
        /// </summary>
        private string _hiddenID;

        /// <summary>
        /// Backing delegate for SelectedItemChanged; null until a handler is added, which
        /// post_Command checks before invoking.
        /// </summary>
        IDEventHandler _selectedItemChanged;

        public bool ManualCss { get; set; }

        public string CssClass { get; set; }

        /// <summary>
        /// Šířka komponenty
        /// </summary>
        public Unit Width
        {
            // The getter reads tbSearch, which holds _width only after CreateChildControls has
            // copied it; the setter only stores _width.
            get { return tbSearch.Width; }
            set { _width = value; }
        }

        /// <summary>
        /// <para>Nastavení, zda při vyhledávání budeme využívat odkazat vice záznamů pomocí nastavení "MaxRowsCount" nebo chceme zachovat "ResultCount"</para>
        /// <para>Tzn. pokud vyhledáme 4 záznamy a nastavení je "MaxRowsCount" = 10, tak Results bude mít hodnotu 4 a nebudou se zobrazovat posuvníky</para>
        /// <para>Výchozí je false (vypnuto)</para>
        /// </summary>
        public bool ScrollAble
        {
            get { return _scrollable; }
            set { _scrollable = value; }
        }

        /// <summary>
        /// Url adresa serveru pomocí WebMethodu poskytující data pro naplnění
        /// </summary>
        public string SearchUrl
        {
            get { return _url; }
            set { _url = value; }
        }

        public int FilterID
        {
            // Stored in ViewState so it survives postbacks; -1 when never assigned. It becomes the
            // second argument of the client AjaxSearch constructor.
            get { return (int?) ViewState["filter_id"] ?? -1; }
            set { ViewState["filter_id"] = value; }
        }

        public string FilterMeta
        {
            // Written into the script as a JavaScript-encoded quoted string, or as the literal
            // null when empty (see OnPreRender).
            get { return (string) ViewState["filter_meta"]; }
            set { ViewState["filter_meta"] = value; }
        }

        /// <summary>
        /// Read only in CreateChildControls, where true sets the text box's AutoCompleteType to
        /// Search; the autocomplete="off" attribute is added regardless.
        /// </summary>
        public bool AutoComplete { get; set; }

        /// <summary>
        /// Maximální počet vrácených záznamů (default = 20)
        /// </summary>
        public int ResultCount
        {
            get { return _resultCount; }
            set { _resultCount = value; }
        }

        /// <summary>
        /// Maximální počet záznamů pro zobrazení (default = 20)
        /// </summary>
        public int MaxRowsCount
        {
            get { return _maxRowsCount; }
            set { _maxRowsCount = value; }
        }

        public int MinTextLength
        {
            get { return _minTextLength; }
            set { _minTextLength = value; }
        }

        /// <summary>
        /// Post back po vybrání položky
        /// </summary>
        public bool AutoPostBack
        {
            get { return _autoPostBack; }
            set { _autoPostBack = value; }
        }

        /// <summary>
        /// Focus na textbox po vymazání vybrané položky
        /// </summary>
        public bool FocusOnReset
        {
            get { return _focusOnReset; }
            set { _focusOnReset = value; }
        }

        /// <summary>
        /// Vstupní textbox pro hledání
        /// </summary>
        public TextBox InputField
        {
            get { return tbSearch; }
        }

        public bool Enabled
        {
            get { return tbSearch.Enabled; }
            set { tbSearch.Enabled = value; }
        }

        public short TabIndex
        {
            get { return tbSearch.TabIndex; }
            set { tbSearch.TabIndex = value; }
        }

        public string Placeholder
        {
            get { return (string) ViewState["placeholder"]; }
            set { ViewState["placeholder"] = value; }
        }

        /// <summary>
        /// JavaScript pro změnu po vyvolání postbacku
        /// </summary>
        public string OnChangeJS
        {
            get { return _onChangeJS; }
            set { _onChangeJS = value; }
        }

        /// <summary>
        /// Hidden ID placehodler
        /// </summary>
        public string HiddenID
        {
            get { return _hiddenID; }
            set { _hiddenID = value; }
        }

        public event IDEventHandler SelectedItemChanged
        {
            add { _selectedItemChanged += value; }
            remove { _selectedItemChanged -= value; }
        }

        /// <summary>
        /// Marks _id as already resolved, so SelectedItemID parses the hidden field once and then
        /// returns the cached value until the setter assigns a new one.
        /// </summary>
        bool _idSet;

        int _id = -1;

        public int SelectedItemID
        {
            get
            {
                if (!_idSet)
                {
                    // An empty or non-numeric field yields -1, e.g. "abc" gives -1 and "42" gives
                    // 42; TryParse also writes 0 into _id on failure, hence the explicit -1.
                    if (String.IsNullOrEmpty(hidItemID.Value))
                        _id = -1;
                    else if (!Int32.TryParse(hidItemID.Value, out _id))
                            _id = -1;
                    _idSet = true;
                }
                return _id;
            }
            set
            {
                _id = value;
                _idSet = true;
                // Mirrors the value into the hidden field so the rendered page and the next
                // postback carry it.
                hidItemID.Value = _id.ToString();
            }
        }

        public string SelectedItemText
        {
            get { return hidItemText.Value; }
            set { hidItemText.Value = value; }
        }

        /// <summary>
        /// Clears the selection to ID "-1" and empty text; does nothing if the child controls have
        /// not been created yet.
        /// </summary>
        public void Reset()
        {
            if (hidItemID == null || hidItemText == null) return;

            hidItemID.Value = "-1";
            hidItemText.Value = "";
        }

        /// <summary>
        /// jQuery is registered because the startup script uses $(document).ready and jQuery
        /// selectors. The embedded stylesheet is linked into the head unless ManualCss is set.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            JQuery.RegisterClientScript(Page);

            if (!ManualCss)
                HeadLinkCss.RegisterHeadCss(
                    Page.ClientScript.GetWebResourceUrl(typeof(JavascriptNS),
                        "cz.ZentaVia.Web.Javascript.CSS.ajaxsearch.css"), Page);
        }

        /// <summary>
        /// Creating the children here means the hidden fields exist before posted values are
        /// loaded. Members such as Enabled, TabIndex and SelectedItemID dereference child controls
        /// directly, so they need those controls to exist.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            EnsureChildControls();
        }

        /// <summary>
        /// Holds the selected item's ID as text; parsed by SelectedItemID.
        /// </summary>
        HiddenField hidItemID;

        HiddenField hidItemText;

        //anchor with suggestion
        HyperLink hypResData;

        //search textbox
        TextBox tbSearch;

        /// <summary>
        /// Rendered with display:none and wrapped in an extra div by NoEventValidationListBox.
        /// </summary>
        NoEventValidationListBox lstResult;

        /// <summary>
        /// Shows NotFoundText; Localize replaces its text later.
        /// </summary>
        Label lbNotFound;
        Panel pNotFound;

        /// <summary>
        /// The IDs hidItemID, tbSearch, lstResult and hypResData must stay in step with the
        /// selectors built in OnPreRender. The link sits directly in Controls, while the text box,
        /// not-found panel and list are nested in pnlSearch.
        /// </summary>
        protected override void CreateChildControls()
        {
            hidItemID = new HiddenField { ID = "hidItemID" };
            Controls.Add(hidItemID);

            _hiddenID = hidItemID.ClientID;

            hidItemText = new HiddenField { ID = "hidItemText" };
            Controls.Add(hidItemText);

            hypResData = new HyperLink { CssClass = "textbox srcres_cnt", ID = "hypResData" };
            hypResData.Style.Add("display", "none");
            Controls.Add(hypResData);

            tbSearch = new TextBox { ID = "tbSearch", CssClass = "tbsearch" };
            tbSearch.Attributes.Add("autocomplete", "off");
            var pnlSearch = new Panel { CssClass = "ajaxsearch", ID = "pnlSearch" };
            pnlSearch.Controls.Add(tbSearch);

            //zobrazit jen pokud neni nic nalezeno			
            if (String.IsNullOrEmpty(_notFoundText))
                _notFoundText = "Položka nenalezena"; //DEFAULT

            lbNotFound = new Label { ID = "lbNotFound", Width = _width, CssClass = "empty_box", Text = _notFoundText };
            // Without ManualCss, four non-breaking spaces are appended after the message.
            if (!ManualCss) lbNotFound.Text += "&nbsp;&nbsp;&nbsp;&nbsp;";
            pNotFound = new Panel { CssClass = "empty_panel" };
            pNotFound.Controls.Add(lbNotFound);
            pnlSearch.Controls.Add(pNotFound);

            //seznam pro vyber
            lstResult = new NoEventValidationListBox { ID = "lstResult", CssClass = "listbox block", Rows = 20 };
            // The list starts hidden. Its Rows value of 20 is recalculated in OnPreRender from
            // ResultCount, MaxRowsCount and ScrollAble.
            lstResult.Style.Add("display", "none");
            pnlSearch.Controls.Add(lstResult);

            Controls.Add(pnlSearch);

            //nastaveni hodnot
            tbSearch.AutoCompleteType = AutoComplete ? AutoCompleteType.Search : AutoCompleteType.None;
            tbSearch.Width = _width;

            if (!ManualCss && !_width.IsEmpty)
            {
                // The numeric part of the width is used as pixels whatever its unit. Width 200
                // gives a 182px link and a 208px list; without a width none is set.
                hypResData.Width = Unit.Pixel(Math.Max(0, ((int)_width.Value) - 18));
                lstResult.Width = Unit.Pixel(((int)_width.Value) + 8);
            }
            else
            {
                // With ManualCss or an empty width, the link and list take _width unchanged.
                hypResData.Width = _width;
                lstResult.Width = _width;
            }

            base.CreateChildControls();
        }

        /// <summary>
        /// Wraps all children in a div whose id is ClientID followed by "ajaxSearchPanel", with an
        /// inline width from _width's string form; an empty width writes an empty value. A blank
        /// CssClass falls back to "ajaxSearchPanel".
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            var cssClass = (string.IsNullOrWhiteSpace(CssClass)) ? "ajaxSearchPanel" : CssClass;

            writer.Write(string.Format("<div id='{0}ajaxSearchPanel' class='{1}' style='width: {2}'>\n",
                ClientID, cssClass, _width));
            base.Render(writer);
            writer.Write("</div>");
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // The attribute is removed when Placeholder is blank, so no empty placeholder
            // attribute is rendered.
            if (string.IsNullOrWhiteSpace(Placeholder))
            {
                tbSearch.Attributes.Remove("placeholder");
            }
            else
            {
                tbSearch.Attributes.Add("placeholder", Placeholder);
            }
            
            // Example: with ScrollAble, ResultCount 50 and MaxRowsCount 10, the list shows 10 rows
            // and scrolls. Without ScrollAble, or with ResultCount 20 and MaxRowsCount 30, it
            // shows ResultCount rows.
            if (_scrollable &&
                _resultCount > _maxRowsCount)
                lstResult.Rows = _maxRowsCount;
            else
                lstResult.Rows = _resultCount;
            lstResult.Style.Add(HtmlTextWriterStyle.OverflowY, "auto");

            // Registered under a fixed key, so with several instances on one page only the first
            // instance's postback body is kept. Each instance also gets its own
            // ajaxSearchAutoPostback{ClientID} function in the script below.
            var jsAutoPostback = "function ajaxSearchAutoPostback() {\n " + JSAutoPostBack() + "\n }";

            Page.ClientScript.RegisterClientScriptBlock(typeof (AjaxSearch), "ajaxSearchAutoPostback", jsAutoPostback, true);
            Page.ClientScript.RegisterClientScriptResource(typeof (AjaxSearch),
                "cz.ZentaVia.Web.Controls.JS.ajaxsearch.js");

            var meta = FilterMeta;
            if (String.IsNullOrEmpty(meta))
                meta = "null";
            else
                meta = "'" + HttpUtility.JavaScriptStringEncode(meta) + "'";

            // Placeholders: {0} ClientID, {1} FilterID, {2} meta, {3} MinTextLength, {4} resolved
            // SearchUrl, {5} AutoPostBack, {6} ResultCount, {7} FocusOnReset, {8} postback body,
            // {9} OnChangeJS written verbatim. {8} appears only in the named function, not in the
            // constructor call. Doubled braces come out as single literal braces.
            var js =
                @"$(document).ready(function () {{
					var search{0} = new AjaxSearch($('#{0}_tbSearch'), $('#{0}_lstResult'),	$('#{0}_hypResData'),	'{0}', {1}, {2}, {3}, '{4}', {5}, {6}, {7}, {9});
					instances.AddInstance(search{0}, '{0}');
				}});

				function ajaxSearchAutoPostback{0}() {{ {8} }} ";

            // Booleans are lower-cased to give JavaScript's true and false literals.
            js = string.Format(js, ClientID, FilterID, meta, MinTextLength, ResolveUrl(SearchUrl),
                _autoPostBack.ToString().ToLower(), ResultCount, FocusOnReset.ToString().ToLower(),
                JSAutoPostBack(), OnChangeJS);

            // The key includes ClientID, so every instance registers its own block.
            Page.ClientScript.RegisterClientScriptBlock(typeof (AjaxSearch), ClientID + "script", js, true);
        }



        string _notFoundText;

        public string NotFoundText
        {
            get { return _notFoundText; }
            set { _notFoundText = value; }
        }


        /// <summary>
        /// Returns a postback call targeting this control with argument "CHANGED", followed by
        /// "return false;" so the surrounding handler cancels the default action.
        /// </summary>
        protected string JSAutoPostBack()
        {
            return getPostBackJS("CHANGED", null, false) + "; return false; ";
        }



        /// <summary>
        /// The command and argument are ignored: any postback reaching this control raises
        /// SelectedItemChanged with the ID from the hidden field, or -1.
        /// </summary>
        protected void post_Command(object sender, EventArgs e)
        {
            if (_selectedItemChanged == null)
                return;

            _selectedItemChanged(this, new IDEventArgs(SelectedItemID));
        }


        #region IPostBackEventHandler Members

        /// <summary>
        /// Splits at the last '|'. "CHANGED" (no bar) gives ("CHANGED", ""); "CHANGED|" gives
        /// ("CHANGED", ""); "CHANGED|5" gives ("CHANGED", "5"); "a|b|c" gives ("a|b", "c"). A bar
        /// at position 0, as in "|x", keeps the whole string as the command.
        /// </summary>
        public void RaisePostBackEvent(string eventArgument)
        {
            var last = eventArgument.LastIndexOf('|');

            if (last <= 0)
                OnPostBack(eventArgument, string.Empty);
            else if (last == eventArgument.Length - 1)
                OnPostBack(eventArgument.TrimEnd('|'), string.Empty);
            else
                OnPostBack(eventArgument.Substring(0, last), eventArgument.Substring(last + 1));
        }

        #endregion

        private void OnPostBack(String command, String argument)
        {
            post_Command(this, new CommandEventArgs(command, argument));
        }

        /// <summary>
        /// Get javascript for raising postback on this instance
        /// </summary>
        /// <param name="command">command name</param>
        /// <param name="param">parameters that will be serialized to string</param>
        /// <param name="includeJavascriptPrefix">include 'javascript:' prefix</param>
        /// <returns></returns>
        public string getPostBackJS(String command, Object param, Boolean includeJavascriptPrefix)
        {
            // A null param yields the bare command; otherwise it is "command|param", with param
            // formatted through string.Format, matching the split in RaisePostBackEvent.
            var argument = param == null ? command : string.Format("{0}|{1}", command, param);

            var postbackOptions = new PostBackOptions(this, argument)
            {
                RequiresJavaScriptProtocol = includeJavascriptPrefix
            };

            return Page.ClientScript.GetPostBackEventReference(postbackOptions);
        }

        string _lngAjaxSearch;

        string _lngKey;

        [DefaultValue("")]
        [Category("Localization")]
        public string lngAjaxSearch
        {
            get { return _lngAjaxSearch; }
            set { _lngAjaxSearch = value; }
        }

        [Category("Localization")]
        [DefaultValue("")]
        public string lngKey
        {
            // Falls back to the lower-cased control ID; the setter lower-cases too, so keys always
            // compare in lower case.
            get { return _lngKey ?? ID.ToLower(); }
            set { _lngKey = (value != null ? value.ToLower() : null); }
        }

        /// <summary>
        /// Reads the "itemnotfound" text of the given section into NotFoundText and pushes it to
        /// the label. The label already exists here because OnInit created the children.
        /// </summary>
        public void Localize(ILocalizationContext cntx, string section)
        {
            NotFoundText = cntx.GetText(section, "itemnotfound");

            lbNotFound.Text = NotFoundText;
        }

        /// <summary>
        /// Gets language keys
        /// </summary>
        public void getLanguageKeys(LanguageKeyList keys)
        {
            // Registers lngKey with the current NotFoundText as its default text.
            keys.Add(lngKey, NotFoundText);
        }

        /// <summary>
        /// Listbox without EventValidation needed for ajax
        /// </summary>
        class NoEventValidationListBox : ListBox
        {
            /// <summary>
            /// Writes a div with class ajaxdata before the list's own tag. RenderEndTag closes it
            /// after the base end tag, so the two overrides must stay paired.
            /// </summary>
            public override void RenderBeginTag(HtmlTextWriter writer)
            {
                writer.Write("<div class='ajaxdata'>");

                base.RenderBeginTag(writer);
            }

            public override void RenderEndTag(HtmlTextWriter writer)
            {
                base.RenderEndTag(writer);

                writer.Write("</div>");
            }
        }
    }
}
