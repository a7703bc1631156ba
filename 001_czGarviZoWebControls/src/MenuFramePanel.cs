/*
 * Renders a panel with a header (caption, optional hint, print content, menu button and a
 * collapse/expand arrow) above a content div, and keeps its collapsed state across postbacks. The
 * collapsed flag travels through a hidden field: Render writes it, the registered imMFPExpand
 * script flips its value and the arrow image on click, and LoadPostData reads it back, raising
 * CollapsedChanged when the value differs. The collapsable, collapsed and autoPostBack flags are
 * kept in control state, while the caption, print, hint and tooltip texts live in ViewState.
 * OnPreRender decides whether the arrow hides the panel's own content div, and RenderBeginTag uses
 * that decision to build the click handler and the initial style. Localize fills Caption and
 * MenuHint from an ILocalizationContext by lower-cased keys.
 */
using System;
using System.Collections.Specialized;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.ComponentModel;
using cz.belletix.util;

namespace cz.GarviZo.WebControls
{
    /// <summary>
    /// Rozšířený komponent panelu
    /// </summary>
    [
    DefaultProperty("Caption"),
    ToolboxData("<{0}:MenuFramePanel runat=\"server\"></{0}:MenuFramePanel>")
    ]
    public class MenuFramePanel : Panel, IPostBackDataHandler, ILocalizable
    {
        /// <summary>
        /// Zda je možné panel skrýt
        /// </summary>
        private Boolean _collapsable = true;
        /// <summary>
        /// Nadpis panelu
        /// </summary>
        private String _caption;
        /// <summary>
        /// Užovatelem nastavený status panelu (skrytý nebo zobrazení)
        /// </summary>
        private Boolean _collapsed = false;
        /// <summary>
        /// Zda při kliknutí na tlačítko provádět posbpak
        /// </summary>
        private Boolean _autoPostBack = false;
        /// <summary>
        /// When set, RenderBeginTag emits a menu button whose click calls showFloatMenuByEvent with
        /// this ID; when null or empty, no button is drawn.
        /// </summary>
        private String _jsMenuID = null;
        /// <summary>
        /// ID of an extra element toggled on click; setting it also stops the arrow from hiding the
        /// panel's own content div (see OnPreRender).
        /// </summary>
        private String _jsHideElementID = null;
        /// <summary>
        /// Row ID pattern that is passed with the table ID to toggleRows when it is non-empty.
        /// </summary>
        private String _jsHideRowIDPattern = null;
        /// <summary>
        /// Table ID paired with the row pattern; when non-empty, it too switches off hiding of the
        /// content div.
        /// </summary>
        private String _jsHideRowTableID = null;

        /// <summary>
        /// Backing fields for PrintHTML and HintHTML; a ViewState entry, when present, overrides
        /// them on read.
        /// </summary>
        private String _printHTML = null;
        private String _hintHTML = null;

        /// <summary>
        /// When non-empty, this script text replaces the whole built-in click handler of the expand
        /// arrow.
        /// </summary>
        private string _jsCustomExpandFunction = null;

        /// <summary>
        /// Localization keys, which their setters store lower-cased.
        /// </summary>
        private String _lngKey;
        private String _menuHintLngKey;

        /// <summary>
        /// Událost změny stavu panelu
        /// </summary>
        public event EventHandler CollapsedChanged;
        /// <summary>
        /// Vyvolání změny stavu panelu
        /// </summary>
        public void OnCollapsedChanged()
        {
            // The null check covers a panel with no subscribers, whose event field is null.
            if (CollapsedChanged != null)
                CollapsedChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Returns an inline style that hides children only when the panel is both collapsable and
        /// collapsed; otherwise it returns an empty string.
        /// </summary>
        public string ChildCssDisplay
        {
            get
            {
                String s = String.Empty;
                if (_collapsable && _collapsed)
                    s = "display: none;";
                return s;
            }
        }

        /// <summary>
        /// Client ID of the expand arrow image, matching the id that RenderBeginTag writes as
        /// ClientID plus "_ex"; empty when the panel cannot collapse.
        /// </summary>
        public string CollapseImageClientID
        {
            get
            {
                String s = String.Empty;
                if (Collapsable)
                    s = this.ClientID + "_ex";
                return s;
            }
        }

        /// <summary>
        /// Nadpis panelu
        /// </summary>
        [Description("Panel's caption")]
        [Category("Appearance")]
        public String Caption {
            get {
                // A value in ViewState wins over the field, so the caption restored on postback is
                // what gets returned; the field only answers before anything is stored.
                Object c = ViewState["caption"];
                if (c != null)
                    _caption = Convert.ToString(c);
                return _caption;
            }
            set {
                _caption = value;
                ViewState["caption"] = value;
            }
        }

        /// <summary>
        /// HTML kód obsahu tiskového tlačítka v nadpisu
        /// </summary>
        [Description("HTML content of print placeholder")]
        [Category("Appearance")]
        public String PrintHTML
        {
            get
            {
                Object c = ViewState["printhtml"];
                if (c != null)
                    _printHTML = Convert.ToString(c);
                return _printHTML;
            }
            set
            {
                _printHTML = value;
                ViewState["printhtml"] = value;
            }
        }

        /// <summary>
        /// HTML kód obsahu nápovědy v nadpisu
        /// </summary>
        [Description("HTML content of hint placeholder")]
        [Category("Appearance")]
        public String HintHTML
        {
            get
            {
                Object c = ViewState["hinthtml"];
                if (c != null)
                    _hintHTML = Convert.ToString(c);
                return _hintHTML;
            }
            set
            {
                _hintHTML = value;
                ViewState["hinthtml"] = value;
            }
        }

        /// <summary>
        /// Zda je možné panel skrýt
        /// </summary>
        [Description("Turn panel into collasable one")]
        [DefaultValue("True")]
        [Category("Behavior")]
        public Boolean Collapsable
        {
            // Kept in a plain field and persisted through control state rather than ViewState, so
            // it survives even where ViewState is disabled.
            get {
                return _collapsable;
            }
            set {
                _collapsable = value;
            }
        }

        /// <summary>
        /// Užovatelem nastavený status panelu (skrytý nebo zobrazení)
        /// </summary>
        [Description("Set panel collapsed state, false for fully expanded panel")]
        [DefaultValue("False")]
        [Category("Behavior")]
        public Boolean Collapsed {
            // LoadPostData also updates this from the posted hidden field; setting it in code
            // before rendering controls the initial arrow and the content visibility.
            get {
                return _collapsed;
            }
            set {
                _collapsed = value;
            }
        }

        /// <summary>
        /// Zda při kliknutí na tlačítko provádět posbpak
        /// </summary>
        [DefaultValue("False")]
        [Category("Behavior")]
        public Boolean AutoPostBack
        {
            // When true, the arrow's onclick ends with a postback reference, so the form, with the
            // toggled hidden field, is submitted at once.
            get
            {
                return _autoPostBack;
            }
            set
            {
                _autoPostBack = value;
            }
        }

        /// <summary>
        /// Krátkodobé nastavení tooltipu popisujícího funkci tlačítka zobrazujícího menu
        /// </summary>
        private String _menuHint = "Zobrazit menu";
        /// <summary>
        /// Krátkodobé nastavení tooltipu popisujícího funkci tlačítka zobrazujícího tělo panelu
        /// </summary>
        private String _expandHint = "Rozbalit / sbalit";

        /// <summary>
        /// Whether the arrow toggles the panel's own content div; OnPreRender recomputes it on
        /// every request before rendering uses it.
        /// </summary>
        private Boolean _hideContentDiv = true;

        /// <summary>
        /// Vlastnosti pro nastavení JS menu
        /// </summary>
        #region JS Menu
        [Description("ID of JS menu which will be shown. If you don't set this property, the menu button wont be rendered")]
        [Category("JavaScript")]
        public String jsMenuID {
            get {
                return _jsMenuID;
            }
            set {
                _jsMenuID = value;
            }
        }
        #endregion

        /// <summary>
        /// Vlastnosti pro nastavení činnosti tlačítka skrytí
        /// </summary>
        #region Hiding action
        [Description("ID of HTML element which will be hidden when user clicks on collapse/expand button")]
        [Category("JavaScript")]
        public String jsHideElementID
        {
            get
            {
                return _jsHideElementID;
            }
            set
            {
                _jsHideElementID = value;
            }
        }

        [Description("Pattern in table rows ID's which is unique for a range of items within the table to hide, If you would like to hide entire table, use jsHideElementID property instead.")]
        [Category("JavaScript")]
        public String jsHideRowIDPattern
        {
            get
            {
                return _jsHideRowIDPattern;
            }
            set
            {
                _jsHideRowIDPattern = value;
            }
        }

        [Description("ID of table containing rows with specified jsHideRowIDPattern, this ID is for precising nested elements within a page, not for modifying object's visiblity")]
        [Category("JavaScript")]
        public String jsHideRowTableID
        {
            get
            {
                return _jsHideRowTableID;
            }
            set
            {
                _jsHideRowTableID = value;
            }
        }
        [Category("JavaScript")]
        public String jsCustomExpandFunction {
          get { return _jsCustomExpandFunction; }
          set { _jsCustomExpandFunction = value; }
        }

        #endregion

        /// <summary>
        /// Krátkodobé nastavení tooltipu popisujícího funkci tlačítka zobrazujícího menu
        /// </summary>
        [Category("Tooltips")]
        [DefaultValue("Zobrazit menu")]
        public String MenuHint
        {
            // Uses the same ViewState-over-field pattern as Caption; the field's initial text
            // serves as the default until a value is stored.
            get
            {
                Object c = ViewState["menuhint"];
                if (c != null)
                    _menuHint = Convert.ToString(c);
                return _menuHint;
            }
            set
            {
                _menuHint = value;
                ViewState["menuhint"] = value;
            }
        }

        /// <summary>
        /// Krátkodobé nastavení tooltipu popisujícího funkci tlačítka zobrazujícího tělo panelu
        /// </summary>
        [Category("Tooltips")]
        [DefaultValue("Rozbalit / sbalit")]
        public String ExpandHint
        {
            // Same pattern as MenuHint; this text becomes the alt attribute of the expand arrow.
            get
            {
                Object c = ViewState["expandhint"];
                if (c != null)
                    _expandHint = Convert.ToString(c);
                return _expandHint;
            }
            set
            {
                _expandHint = value;
                ViewState["expandhint"] = value;
            }
        }

        /// <summary>
        /// Konstruktor komponenty
        /// </summary>
        public MenuFramePanel()
            : base()
        {
        }

        /// <summary>
        /// Inicializace panelu
        /// </summary>
        /// <param name="e">EventArgs</param>
        protected override void OnInit(EventArgs e)
        {
            // Without this registration the page would not call SaveControlState and
            // LoadControlState for this control, and the three flags would fall back to their
            // defaults on each postback.
            this.Page.RegisterRequiresControlState(this);
            base.OnInit(e);
        }

        #region ControlState

        /// <summary>
        /// Vrátí stav objektu uložený do strany (mimo ViewState)
        /// </summary>
        /// <returns>bool[]</returns>
        protected override object SaveControlState()
        {
            // The array order is fixed as collapsable, collapsed, autoPostBack, and
            // LoadControlState reads the same indices.
            return new Boolean[] { _collapsable, _collapsed, _autoPostBack };
        }

        /// <summary>
        /// Načtení stavu objektu ze strany (mimo ViewState)
        /// </summary>
        /// <param name="savedState">Object uchovávající data stavu</param>
        protected override void LoadControlState(object savedState)
        {
            Boolean[] c = (Boolean[])savedState;
            // A null state leaves the field defaults in place.
            if (c != null)
            {
                _collapsable = c[0];
                _collapsed = c[1];
                _autoPostBack = c[2];
            }
        }
        #endregion

        /// <summary>
        /// Připojení k události sdílených dat stránky
        /// </summary>
        /// <param name="e">Parametry události</param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Registers the control so the page calls LoadPostData with its UniqueID as
            // postDataKey, because no posted field carries exactly that name; the real field is
            // UniqueID plus "_hs".
            this.Page.RegisterRequiresPostBack(this);
        }

        /// <summary>
        /// Registrace javascript bloku pro malování
        /// </summary>
        /// <param name="e">Argumenty události</param>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // The arrow hides the content div only for a collapsable panel with no custom function
            // and no alternative target. For example, setting jsHideElementID to "grid1" makes the
            // arrow toggle that element instead, and the content div stays visible even when the
            // panel is collapsed. Only the table ID, not the row pattern, is checked here.
            if (_collapsable && (String.IsNullOrEmpty(_jsCustomExpandFunction)) && (String.IsNullOrEmpty(_jsHideElementID)) && (String.IsNullOrEmpty(_jsHideRowTableID)))
                _hideContentDiv = true;
            else
                _hideContentDiv = false;

            // The key ensures the script block is registered only once per page, however many
            // panels the page holds.
            if ((_collapsable) && (!this.Page.ClientScript.IsClientScriptBlockRegistered("IM_menupanel_expand")))
            {
                String sb = "\n";
                sb += " <script language=\"javascript\"> \n";
                sb += " <!-- \n";
                // The client function flips the hidden field found by mid plus '_hs' (the
                // ClientID-based id written in Render) between 'true' and 'false' and swaps the
                // arrow image: down-arrow means collapsed, up-arrow means expanded.
                sb += " function imMFPExpand(img,mid)\n";
                sb += " { \n";
                sb += "   var hsfield = document.getElementById(mid + '_hs'); \n";
                sb += "   if(hsfield.value == 'true') \n";
                sb += "   { \n";
                sb += "     hsfield.value = 'false'; \n";
                sb += "     img.src = 'images/up-arrow.png'; \n";
                sb += "   } \n";
                sb += "   else \n";
                sb += "   { \n";
                sb += "     hsfield.value = 'true'; \n";
                sb += "     img.src = 'images/down-arrow.png'; \n";
                sb += "   } \n";
                sb += " } \n";
                sb += " --> \n";
                sb += " </script> \n";
                // ClientScriptNS serves only as the type half of the registration key, which
                // PageMenuPanel shares.
                this.Page.ClientScript.RegisterClientScriptBlock(typeof(ClientScriptNS), "IM_menupanel_expand", sb);
            }
        }



        /// <summary>
        /// Vyrenderování začátkového tagu HTML hlavičky panelu
        /// </summary>
        /// <param name="writer">HtmlTextWriter</param>
        public override void RenderBeginTag(HtmlTextWriter writer)
        {
            // Output order is the panel's own begin tag, a header div holding the caption and
            // controls, then an open content div that RenderEndTag closes.
            base.RenderBeginTag(writer);
            writer.WriteLine("<div class=\"header\">");
            // Caption is written into the markup as is, without encoding.
            writer.WriteLine("<div class=\"caption\">{0}</div>", Caption);

            writer.WriteLine("<div class=\"controls\">");
            // The button table appears only for a collapsable panel, print content or a menu; hint
            // content alone does not produce it.
            if ((_collapsable) || (!String.IsNullOrEmpty(PrintHTML)) || (!String.IsNullOrEmpty(jsMenuID)))
            {
                writer.WriteLine("<table cellspacing=\"0\" cellpadding=\"0\" border=\"0\"><tr valign=\"middle\">");

                // napoveda obsahu v menepanelu
                if (!String.IsNullOrEmpty(HintHTML))
                    writer.Write("<td>{0}</td>", _hintHTML);

                // Vykresleni print div placeholderu
                if (!String.IsNullOrEmpty(PrintHTML))
                    writer.Write("<td class=\"print\">{0}</td>", _printHTML);

                // Zobrazeni menu tlacitka
                if (!string.IsNullOrEmpty(_jsMenuID))
                    writer.Write("<td><img class=\"menu\" src=\"images/bigmenu.gif\" alt=\"{1}\" onclick=\"showFloatMenuByEvent(event, '{0}');\" onmouseout=\"hideFloatMenu('{0}');\" /></td>", _jsMenuID, MenuHint);

                // Vykresleni tlacitka pro sbaleni / vysunuti
                if (_collapsable)
                {
                    // The image id, ClientID plus "_ex", is what CollapseImageClientID returns;
                    // the writes that follow finish the src path and the onclick attribute.
                    writer.Write("<td><img class=\"expand\" id=\"{0}_ex\" alt=\"{1}\" src=\"images\\", this.ClientID, ExpandHint);
                    // The initial arrow follows the server state, using the same image mapping
                    // that the client script swaps between.
                    if (_collapsed)
                        writer.Write("down-arrow.png"); else writer.Write("up-arrow.png");

                    bool customExpand = !string.IsNullOrEmpty(_jsCustomExpandFunction);
                    string jsFunction = null;
                    // Example for ClientID p1 with no custom function and no alternative targets:
                    // the handler is "imMFPExpand(this, 'p1'); toggleVisible('p1_cnt'); ". A
                    // custom function skips imMFPExpand, so the built-in script does not flip the
                    // hidden field in that case.
                    if ((customExpand))
                      jsFunction = _jsCustomExpandFunction;
                    else
                    {
                      jsFunction = string.Format("imMFPExpand(this, '{0}'); ", this.ClientID);
                      if (_hideContentDiv == true)
                        jsFunction += string.Format("toggleVisible('{0}_cnt'); ", this.ClientID);
                      if (!string.IsNullOrEmpty(_jsHideElementID))
                        jsFunction += string.Format("toggleVisible('{0}'); ", _jsHideElementID);
                      if (!string.IsNullOrEmpty(_jsHideRowIDPattern))
                        jsFunction += string.Format("toggleRows('{0}','{1}'); ", _jsHideRowIDPattern, _jsHideRowTableID);
                    }
                    // The postback reference is appended directly after whatever handler text was
                    // built, including a custom one.
                    if (_autoPostBack)
                        jsFunction += this.Page.ClientScript.GetPostBackEventReference(this, "exp");

                    writer.Write("\" onclick=\"{0}\"></td>", jsFunction);
                }
                writer.WriteLine("</tr></table>");
            }
            writer.WriteEndTag("div");

            writer.WriteEndTag("div");

            // The content div starts hidden only when the panel is collapsed and the arrow
            // controls this div; its id, ClientID plus "_cnt", is the target of toggleVisible.
            if (_collapsed && _hideContentDiv)
                writer.WriteLine("<div class=\"content\" id=\"{0}_cnt\" style=\"display:none\">", this.ClientID);
            else
                writer.WriteLine("<div class=\"content\" id=\"{0}_cnt\">", this.ClientID);
        }

        /// <summary>
        /// Zavření HTML div tagu
        /// </summary>
        /// <param name="writer">HtmlTextWriter</param>
        public override void RenderEndTag(HtmlTextWriter writer)
        {
            // Closes the content div opened at the end of RenderBeginTag before writing the
            // panel's own end tag.
            writer.WriteEndTag("div");
            base.RenderEndTag(writer);
        }

        /// <summary>
        /// Renderování HTML textu
        /// </summary>
        /// <param name="writer">HtmlTextWriter, do kterého se má text renderovat</param>
        protected override void Render(HtmlTextWriter writer)
        {
            if (!DesignMode)
            {
                // The hidden field is written before base.Render, so it sits just outside the
                // panel's element. Its name uses UniqueID, which LoadPostData reads, and its id
                // uses ClientID, which the client script reads. It is not written in design mode
                // or for a panel that cannot collapse.
                if (_collapsable)
                    writer.WriteLine("<input type=\"hidden\" name=\"{2}_hs\" id=\"{0}_hs\" value=\"{1}\" />", this.ClientID, (_collapsed ? "true" : "false"), this.UniqueID);
            }
            base.Render(writer);
        }

        /// <summary>
        /// Metoda na přečtení hodnoty ze strany
        /// </summary>
        /// <param name="postDataKey">String obsahující klíč změněné hodnoty</param>
        /// <param name="postCollection">NameValueCollection všech dat odeslaných serveru</param>
        /// <returns>Pokud se jedná o change event, pak je true. Pokud zůstal stejný, pak false</returns>
        public Boolean LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            // Posted state is read only for a collapsable, visible panel.
            if (_collapsable && Visible)
            {
                String s = postCollection[postDataKey + "_hs"];
                // A missing or empty field keeps the current state and reports no change.
                if (String.IsNullOrEmpty(s))
                    return false;
                // Boolean.Parse accepts only true or false, ignoring case and surrounding white
                // space, and throws FormatException for any other text.
                Boolean t = Boolean.Parse(s);

                // Example: control state says expanded (false) and the field posts "true";
                // _collapsed becomes true, and returning true makes the page call
                // RaisePostDataChangedEvent.
                if ((t != _collapsed) && (_collapsable))
                {
                    _collapsed = t;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Vyvoláná při true návratové hodnotě z LoadPostData
        /// </summary>
        public void RaisePostDataChangedEvent()
        {
            // The page calls this after post data is loaded, so handlers already see the new
            // Collapsed value.
            OnCollapsedChanged();
        }

        #region ILocalizable members
        [Category("Localization"), DefaultValue("")]
        public String lngKey
        {
            get
            {
                // With no key set, the lower-cased control ID serves as the key, so ID must be set
                // in that case.
                if (_lngKey == null) return this.ID.ToLower();
                else return _lngKey;
            }
            set
            {
                // Stored lower-cased; null restores the ID fallback.
                if (value != null) _lngKey = value.ToLower(); else _lngKey = value;
            }
        }

        [Category("Localization"), DefaultValue("")]
        public String menuHintLngKey
        {
            get
            {
                return _menuHintLngKey;
            }
            set
            {
                // Stored lower-cased; when it is null or empty, Localize leaves MenuHint
                // unchanged.
                if (value != null) _menuHintLngKey = value.ToLower(); else _menuHintLngKey = value;
            }
        }


        public void Localize(ILocalizationContext lng, String section)
        {
            // Both texts go through the property setters, so they are stored in ViewState and
            // survive postbacks.
            this.Caption = lng.GetText(section, this.lngKey);
            if (!String.IsNullOrEmpty(_menuHintLngKey))
                this.MenuHint = lng.GetText(section, this.menuHintLngKey);
        }

        public void getLanguageKeys(LanguageKeyList list)
        {
            // Only the caption key is reported, paired with its current text; the menu hint key is
            // not listed.
            list.Add(this.lngKey, this.Caption);
        }

        #endregion ILocalizable members

    }

    /// <summary>
    /// An empty type used only as the type part of client script registration keys.
    /// </summary>
    public sealed class ClientScriptNS { }
}
