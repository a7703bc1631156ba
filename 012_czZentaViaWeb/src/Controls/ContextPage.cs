/*
 * Base page for pages shown inside a context window. Its master page is cast to IContextLayout and
 * exposed as Layout. On init it puts two literal controls with view state turned off at the start
 * of the form. At pre-render it fills them with hidden inputs holding the horizontal and vertical
 * scroll offsets, echoing the posted values on postback or 0 on first load. Session-tokenized data
 * is stored through a provider supplied by a subclass, and the token the provider returns is saved
 * in this page's view state. GetSessionTokenized returns data only when that saved token still
 * matches the provider's token.
 */
using System;
using System.Security.Cryptography;
using System.Web.UI;
using System.Web.UI.WebControls;
using cz.ZentaVia.Core.Cryptography;
using cz.ZentaVia.Web.AspNet;

namespace cz.ZentaVia.Web.Controls
{
    /// <summary>
    /// System stránky použiva se při kontextovém otevírání okna
    /// </summary>
    public abstract class ContextPage : System.Web.UI.Page, IContextPage
    {
        /// <summary>
        /// Placeholders for the hidden scroll inputs. They are created in OnInit and filled in
        /// OnPreRender, so they are null before OnInit runs.
        /// </summary>
        LiteralControl _cntxScrollX;
        LiteralControl _cntxScrollY;

        /// <summary>
        /// Cached result of idItem, where -1 means the id query value was absent or not an int.
        /// _idItemLoaded makes the parse happen at most once per page instance.
        /// </summary>
        private int _idItem = -1;
        private bool _idItemLoaded;

        /// <summary>
        /// Supplies the store behind AddSessionTokenized, GetSessionTokenized and
        /// RemoveSessionTokenized, and is read again on each of those calls.
        /// </summary>
        protected abstract ISessionTokenizationProvider SessionTokenizationProvider { get; }

        /// <summary>
        /// Získa ID záznamu ze stavového řetzecz
        /// </summary>
        protected int idItem
        {
            get
            {
                if (!this._idItemLoaded)
                {
                    // TryParse writes 0 on failure, so -1 is set explicitly. For example, ?id=abc
                    // or no id gives -1, and ?id=42 gives 42.
                    if (!int.TryParse(this.Request.QueryString["id"], out _idItem))
                    {                        
                        this._idItem = -1;
                    }
                    this._idItemLoaded = true;
                }
                return this._idItem;
            }
        }
        

        public IContextLayout Layout
        {
            get
            {
                // This is a direct cast, so a master that does not implement IContextLayout throws
                // InvalidCastException, and a page without a master returns null.
                return ((IContextLayout)Master);
            }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // Built-in scroll keeping is turned off, and the __CNTX_SCROLLX and __CNTX_SCROLLY
            // hidden fields carry the offsets instead.
            MaintainScrollPositionOnPostBack = false;

            _cntxScrollX = new LiteralControl();
            _cntxScrollX.EnableViewState = false;

            _cntxScrollY = new LiteralControl();
            _cntxScrollY.EnableViewState = false;

            // Both inserts use index 0, so X ends up first and Y second in the form's control
            // list.
            Form.Controls.AddAt(0, _cntxScrollY);
            Form.Controls.AddAt(0, _cntxScrollX);


        }


        protected override void OnPreRender(EventArgs e)
        {
            int x = 0, y = 0;

            // Posted values are echoed only on postback. A missing or non-numeric field falls back
            // to 0, and a first load always writes 0.
            if (IsPostBack)
            {
                if (!int.TryParse(Request.Form["__CNTX_SCROLLY"], out y)) y = 0;
                if (!int.TryParse(Request.Form["__CNTX_SCROLLX"], out x)) x = 0;
            }

            _cntxScrollY.Text =
                string.Format("<input type=\"hidden\" name=\"__CNTX_SCROLLY\" id=\"__CNTX_SCROLLY\" value=\"{0}\" />", y);

            _cntxScrollX.Text =
                 string.Format("<input type=\"hidden\" name=\"__CNTX_SCROLLX\" id=\"__CNTX_SCROLLX\" value=\"{0}\" />", x);


            base.OnPreRender(e);
        }

        /// <summary>
        /// Přidá data ke stringovému klíči jsou odeslána pouze ClientTokenu
        /// </summary>
        public void AddSessionTokenized(object data, string key)
        {
            var provider = this.SessionTokenizationProvider;
            long token = provider.AddTokenizedData(data, key);
            // The view state key wraps the caller's key, so "grid" becomes "__{%grid%}" and the
            // token travels with this page's view state.
            ViewState["__{%" + key + "%}"] = token;        
        }

        /// <summary>
        /// Získá data ze sdíleného klíče 
        /// </summary>
        public TokenizedData GetSessionTokenized(String key)
        {
            var provider = this.SessionTokenizationProvider;

            var vals = provider.GetTokenizedData(key);
            // With no entry in the provider there is no data, whatever view state holds.
            if (vals == null) return new TokenizedData(null, false);
            long? ctokenRecieved = ViewState["__{%" + key + "%}"] as long?;

            // A missing token, a token of 0, or a mismatch with the provider's current token all
            // yield an unsuccessful TokenizedData with null data. This ties the data to the view
            // state of the page that stored it.
            if (ctokenRecieved == null || ctokenRecieved == 0 || vals.Token != ctokenRecieved) return new TokenizedData(null, false); 

            return new TokenizedData(vals.Data, true);
        }

        /// <summary>
        /// Odebere data s daným klíčem pokud existji
        /// </summary>
        public void RemoveSessionTokenized(String key)
        {
            var provider = this.SessionTokenizationProvider;
            // Only the provider entry is removed. The token stays in view state, but
            // GetSessionTokenized then finds no entry and fails.
            provider.RemoveTokenizedData(key);
        }

        /// <summary>
        /// Salt, který bude použit k výpočtu hashé querystringu nesmí být null nebo ""
        /// </summary>
        protected virtual string QueryStringTokenSalt
        {
            // Subclasses may override this value, which is appended to the raw query string before
            // hashing.
            get { return "QUERYSTRING_TOKEN_SALT"; }
        }

        private string GetQueryStringValidationKey()
        {
            // An empty query string gives null instead of a hash.
            if (this.Request.QueryString.Count <= 0) return null;
            // Computes SHA1 over the whole query string text followed by the salt, returned in
            // Base64 by the hash helper.
            return HashProvider.getHashBase64(this.Request.QueryString.ToString() + this.QueryStringTokenSalt, eHashFunc.SHA1);
        }        

    }
}
