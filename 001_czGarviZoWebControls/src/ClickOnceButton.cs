using System;
using System.Drawing;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.ComponentModel;

namespace cz.GarviZo.WebControls
{
    /// <summary>
    /// Descendant of <see cref="Button"/> control.
    /// Support for double click protection. If button was clicked once, it is disabled.
    /// Also has special support for asp.net validation controls. Button is disabled if all validators
    /// evaluate to true thus button has to be enabled only when all validation controls predict error.
    /// </summary>
    [
        DefaultProperty("Text"),
        ToolboxData("<{0}:ClickOnceButton runat=\"server\"> </{0}:ClickOnceButton>"),
        DefaultEvent("Click"),
        ToolboxBitmap(typeof(System.Web.UI.WebControls.Button))
    ]
    public class ClickOnceButton : System.Web.UI.WebControls.Button, ILocalizable
    {
        [
            Browsable(true),
            Category("Appearance"),
            Description("Text ktery se zobrazi po zablokovani cudliku, pokud neni vyplneny, text se nezmeni")
        ]
        public string DisabledText
        {
            get { return Convert.ToString(ViewState["DisabledText"]); }
            set { ViewState["DisabledText"] = value; }
        }

        [
            Browsable(true),
            Category("Appearance"),
            DefaultValue(true),
            Description("Zablokovat cudlik po kliknuti")
        ]
        public bool DisableAfterClick
        {
            get {
                object val = ViewState["DisableAfterClick"];
                // When the value is unset in ViewState this defaults to true, matching
                // DefaultValue.
                if (val == null) return true;
                return (bool)val;
            }
            set
            {
                ViewState["DisableAfterClick"] = value;
            }
        }

        [
            Browsable(true),
            Category("Appearance"),
            Description("Zablokovat po kliknuti vsechny kontroly na strance")
        ]
        private bool DisableAllControls
        {
            get { return Convert.ToBoolean(ViewState["DisableAllControls"]);}
            set { ViewState["DisableAllControls"] = value;}
        }

        [
            Browsable(true),
            Category("Appearance"),
            Description("Ma se po kliknuti nastavit working kurzor mysi pro celou stranku?")
        ]
        public bool SetWorkingCursor
        {
            get { return Convert.ToBoolean(ViewState["SetWorkingCursor"]);}
            set { ViewState["SetWorkingCursor"] = value;}
        }

        [
            Browsable(true),
            Category("Appearance"),
            Description("Ma se po disablovani zmenit i css styl")
        ]
        public bool UseDisabledStyle
        {
            get { return Convert.ToBoolean(ViewState["UseDisabledStyle"]);}
            set { ViewState["UseDisabledStyle"] = value;}
        }

        [
            Browsable(true),
            Category("Appearance"),
            Description("Pripona disablovaneho stylu, pouzije se nazev aktualniho stylu + " +
             "pripona (napr. button + _disabled = button_disabled")
        ]
        public string DisabledStyleSuffix
        {
            get { return Convert.ToString(ViewState["DisabledStyleSuffix"]);}
            set { ViewState["DisabledStyleSuffix"] = value;}
        }

        // nazev ukryteho pole, ktery je pouzit k prenosu informace o disablovani tlacitka
        private string _myHiddenFieldName = "__clickOnceButton";

        public ClickOnceButton()
        {

        }

        /// <summary>
        /// Metoda proverujici, zda je na strance registrovano skryte pole, ktere je nezbytne pro spravni fungovani disablovani button
        /// </summary>
        /// <returns>True pokud je spravne pole registrovano</returns>
        private bool IsHiddenFieldRegistered()
        {
            // Only direct children of the page are searched, so a hidden field nested deeper is
            // not found by this check.
            foreach(Control c in Page.Controls)
            {
                if(c is HtmlInputHidden)
                    if((c as HtmlInputHidden).ID.Equals(_myHiddenFieldName))
                        return true;
            }
            return false;
        }

        /// <summary>
        /// Pri inicializaci je pokud je aktivni funkce disablovani so zablokovani vsech controlu na strance, zaregistrovano skryte pole
        /// </summary>
        /// <param name="e"></param>
        protected override void OnInit(EventArgs e)
        {
            // The hidden field must exist before render, because the onclick script looks it up by
            // name. It is registered at most once per page because the check below looks for it
            // first.
            if(DisableAfterClick || DisableAllControls)
                if(!IsHiddenFieldRegistered())
                    Page.ClientScript.RegisterHiddenField(_myHiddenFieldName, "");
            base.OnInit (e);
        }


        /// <summary>
        /// Renderovani javascriptoveho bloku v hlavicce stranky
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreRender(EventArgs e)
        {
            // nejprve se pripadne zobrazi upozorneni na inputy
            if(DisableAllControls && !Page.ClientScript.IsClientScriptBlockRegistered("htClickOnceDisableAll"))
            {
                // The disable-all script only touches input and select elements; other tags such
                // as textarea stay enabled.
                string htClickOnceDisableAll = String.Empty;
                htClickOnceDisableAll += "<script language=\"javascript\">\n<!--\n ";
                htClickOnceDisableAll += " function htClickOnceDisableAll() {\n ";
                htClickOnceDisableAll += "   elements = document.getElementsByTagName('input');\n ";
                htClickOnceDisableAll += "   for(i = 0; i < elements.length; i++) elements[i].disabled = true;\n ";
                htClickOnceDisableAll += "   elements = document.getElementsByTagName('select');\n ";
                htClickOnceDisableAll += "   for(i = 0; i < elements.length; i++) elements[i].disabled = true; }\n";
                htClickOnceDisableAll += "-->\n</script> ";

                Page.ClientScript.RegisterClientScriptBlock(typeof(ClientScriptNS), "htClickOnceDisableAll", htClickOnceDisableAll);
            }

            // pokud je aktivni disablovani kliknuteho, je treba javascriptovy blok posunout do hlavicky stranky tak,
            // aby se zobrazil ihned a nikoliv az kdyz uzivatel stiskne tlacitko
            if(DisableAfterClick && !Page.ClientScript.IsClientScriptBlockRegistered("htClickOnceDisableMe"))
            {
                string htClickOnceDisableMe = String.Empty;
                htClickOnceDisableMe += "<script language=\"javascript\">\n<!--\n ";
                htClickOnceDisableMe += " function htClickOnceDisableMe(id) {\n ";
                htClickOnceDisableMe += "   o = document.getElementById(id);\n ";
                htClickOnceDisableMe += "   o.disabled = true;\n ";
                // DisabledText and the style suffix are baked into a block registered once per
                // page under a fixed key. The first button to register it decides these values for
                // every ClickOnceButton on the page.
                if(DisabledText.Length > 0)
                {
                    htClickOnceDisableMe += String.Format("   o.value = '{0}'; ", HttpUtility.JavaScriptStringEncode(DisabledText));
                }
                if(UseDisabledStyle)
                {
                    // The suffix is appended with no separator, so a class "button" plus
                    // "_disabled" becomes "button_disabled".
                    htClickOnceDisableMe += String.Format("  o.className = o.className + '{0}'; ", HttpUtility.JavaScriptStringEncode(DisabledStyleSuffix));
                }
                htClickOnceDisableMe += " }\n-->\n</script> ";

                Page.ClientScript.RegisterClientScriptBlock(typeof(ClientScriptNS), "htClickOnceDisableMe", htClickOnceDisableMe);
            }
            base.OnPreRender (e);
        }

        private string getValidationFunction()
        {
            // tato funkce zajisti, aby se pri stisknuti tlacitka odchytilo nastaveni validatoru
            return "if (typeof(Page_ClientValidate) == 'function') " +
                    "{ if(Page_ClientValidate('" + HttpUtility.JavaScriptStringEncode(ValidationGroup) + "') == false) return false; } ";
        }
    
        /// <summary>
        /// Renderovani atributu button tagu
        /// </summary>
        /// <param name="writer"></param>
        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            // tato metoda zajistuje spravne firovani validacnich controlu.
            // timto nedojde k odstraneni natvrdo nastaveneho onclick atributu,
            // ale k obohaceni stavajiciho o dalsi informace
            bool causesValidation = CausesValidation;
            // Existing onclick script is kept and appended to, so markup-set handlers still run
            // first. Convert.ToString turns a missing attribute into an empty string.
            string oldOnClick = Convert.ToString(Attributes["onclick"]);

            // zajisteni toho, ze se ponecha puvodni nastaveni onclick jeste peri disablovani
            if(causesValidation && this.Page.Validators.Count > 0)
            {
                // Client validation runs before any disabling, so a failed validation returns
                // false and leaves the button enabled. The typeof check keeps it harmless when the
                // validation script is absent.
                oldOnClick += getValidationFunction();
            }

            if(DisableAfterClick)
            {              
                // ClientID is passed so the shared script function can find this particular button
                // when several instances share one registered block.
                oldOnClick += String.Format("htClickOnceDisableMe('{0}');", ClientID);
            }
            if(DisableAllControls)
            {
                oldOnClick += "htClickOnceDisableAll();";
            }
            if(SetWorkingCursor)
            {
                oldOnClick += " document.body.style.cursor = 'wait'; ";
            }

            if (UseSubmitBehavior)
            {
                // pokud mame provadet nejakou disablovaci akci, je treba do formu vlozit skryte pole, informujici server o stisknuti tlacitka
                if(DisableAfterClick || DisableAllControls)
                {
                    // pridani do polozky renderovacich atributu jmena tlacitka a jeho nahrazeni za jmeno skryteho pole
                    oldOnClick += String.Format("document.getElementsByName('{0}').item(0).setAttribute('name',this.getAttribute('name'));", _myHiddenFieldName);
                    // spusteni pripojeneho onsubmit
                    oldOnClick += "if(typeof(this.form.onsubmit) == 'function') if(this.form.onsubmit() == false) return false; ";
                    // nahrazeni submit
                    oldOnClick += "this.form.submit();";
                }


            }

            // oldOnClick is never null at this point, so the onclick attribute is always replaced
            // by the combined script.
            if (oldOnClick != null)
            {
                // nove nastaveni attributoru onclick
                Attributes["onclick"] = oldOnClick;
            }
            
            // predani lokalni validace webcontrolu parent tride button
            if(CausesValidation)
            {
                // CausesValidation is cleared only while the base attributes are written, so the
                // base class does not add its own validation call on top of the one added above.
                // It is restored right after, so server-side behaviour stays as configured.
                CausesValidation = false;
            }
            base.AddAttributesToRender (writer);
            if(causesValidation)
            {
                CausesValidation = causesValidation;
            }
        }

        #region Localization
        private string _lngKey = null;
        private string _lngToolTipKey = null;
        private string _lngDisabledKey = null;

        /// <summary>
        /// jazykova sekce k nalezeni hodnoty - pokud neni nastavena, pouzije se jmeno kontroly
        /// </summary>
        [Category("Localization")]
        [DefaultValue("")]
        public string lngKey
        {
            // With no key set, the lowercased control ID is used, so ID must be set before
            // Localize or getLanguageKeys is called.
            get { return _lngKey == null ? ID.ToLower() : _lngKey; }
            set { _lngKey = (value != null ? value.ToLower() : null); }
        }

        [Category("Localization")]
        [DefaultValue("")]
        public string lngToolTipKey
        {
            get { return _lngToolTipKey; }
            set { _lngToolTipKey = value; }
        }

        [Category("Localization")]
        [DefaultValue("")]
        public string lngDisabledKey
        {
            get {return _lngDisabledKey; }
            set { _lngDisabledKey = value; }
        }

        /// <summary>
        /// Prozacha Localize tak, ze nastavi vstupni hodnoty pro button
        /// </summary>
        /// <param name="lng">Jazykovy servis</param>
        /// <param name="section">Jazykova sekce</param>
        public void Localize(cz.belletix.util.ILocalizationContext lng, string section)
        {
            // Text is always overwritten by the lookup; the tooltip and disabled text are only
            // looked up when their keys were set.
            Text = lng.GetText(section, this.lngKey);
            if(_lngToolTipKey != null)
                ToolTip = lng.GetText(section, _lngToolTipKey);
            if(_lngDisabledKey != null)
                DisabledText = lng.GetText(section, _lngDisabledKey);
        }

        /// <summary>
        /// Prida polozky klice do seznamu
        /// </summary>
        /// <param name="list"></param>
        public void getLanguageKeys(LanguageKeyList list)
        {
            // Current values are reported as the defaults for each key, so call this before
            // Localize replaces them.
            list.Add(this.lngKey, Text);
            if(_lngToolTipKey != null)
                list.Add(_lngToolTipKey, ToolTip);
            if(_lngDisabledKey != null)
                list.Add(_lngDisabledKey, DisabledText);
        }

        #endregion Localization
    }
}
