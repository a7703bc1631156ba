using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using cz.GarviZo.WebControls;
using cz.ZentaVia.Core;
using cz.ZentaVia.Core.Cryptography;
using cz.ZentaVia.Web.Javascript;

namespace cz.ZentaVia.Web.AspNet
{
    /// <summary>
    /// Provides keys for server side viewstate provider implementations
    /// </summary>
    public interface IPagePostBackViewStateKey
    {
        /// <summary>
        /// Gets or sets the server side viewState identifier
        /// </summary>
        Guid ViewStatePostBackUID { get; set; }

        /// <summary>
        /// Gets the value indicating whether the page is a postback
        /// </summary>
        bool IsPostBack { get; }

        /// <summary>
        /// Gets the value indicating whether the page is enabled for state storage
        /// </summary>
        bool EnableViewState { get; }

        /// <summary>
        /// Gets the http session
        /// </summary>
        HttpSessionState Session { get; }

        /// <summary>
        /// Gets the client script manager
        /// </summary>
        ClientScriptManager ClientScript { get;  }
    }

    /// <summary>
    /// Provides storage of the tokenized data
    /// </summary>
    public interface ISessionTokenizationProvider
    {
        /// <summary>
        /// Gets the tokenized data stored under the key
        /// </summary>
        SessionToken GetTokenizedData(string key);

        /// <summary>
        /// Removes the tokenized data stored under the key
        /// </summary>
        void RemoveTokenizedData(string key);

        /// <summary>
        /// Stores the data under the key and returns its token
        /// </summary>
        long AddTokenizedData(object data, string key);
    }

    /// <summary>
    /// Used handling of post back query string mismatch to current query string
    /// </summary>
    public class PostBackQueryStringMismatchException : ApplicationException
    {
        /// <summary>
        /// Gets the current query string key
        /// </summary>
        public string CurrentToken { get; private set; }

        /// <summary>
        /// Gets the stored query string key
        /// </summary>
        public string StoredToekn { get; private set; }

        /// <summary>
        /// Initializes the <see cref="PostBackQueryStringMismatchException"/> instance
        /// </summary>
        /// <param name="storedToken">Stored query string token from the post data</param>
        /// <param name="currentToken">Current query string token</param>
        public PostBackQueryStringMismatchException(string storedToken, string currentToken)
            : base($"Postback query token mismatch, stored [{storedToken}], current [{currentToken}]")
        {
            this.CurrentToken = currentToken;
            this.StoredToekn = storedToken;
        }
    }

    /// <summary>
    /// Provides wrapper for asp page functionality with additional structuring and stored ids validation
    /// </summary>
    public abstract class ParentPageBase : Page, IPagePostBackViewStateKey
    {
        /// <summary>
        /// Client form validation queue
        /// </summary>
        UIAlertNotifyContainer _notificationQueue = new UIAlertNotifyContainer();

        /// <summary>
        /// Client form validation flag
        /// </summary>
        private bool _clientFormValidate = true;

        /// <summary>
        /// Post back communication container
        /// </summary>
        private PostBackContainer postBackCont;

        /// <summary>
        /// Gets the session tokenization provider for current page implementation
        /// </summary>
        protected abstract ISessionTokenizationProvider SessionTokenizationProvider { get; }

        /// <summary>
        /// Explicit implementations expose Page members through the interface, so the server-side
        /// viewstate provider can work without a Page reference.
        /// </summary>
        bool IPagePostBackViewStateKey.IsPostBack => this.IsPostBack;

        ClientScriptManager IPagePostBackViewStateKey.ClientScript => this.ClientScript;

        /// <summary>
        /// Gets or sets the validation flag of client scripting
        /// </summary>
        public bool ClientFormValidate
        {
            get { return this._clientFormValidate; }
            set { _clientFormValidate = value; }
        }

        /// <summary>
        /// Sets the value to disable real client cache
        /// </summary>
        public bool DisableClientCache
        {
            set
            {
                if (!value)
                    return;

                // The three headers together cover HTTP/1.1 caches, HTTP/1.0 caches and proxies.
                // Assigning false adds nothing and does not remove headers that were already
                // added.
                Response.AppendHeader("Cache-Control", "no-cache, no-store, must-revalidate");
                Response.AppendHeader("Pragma", "no-cache");
                Response.AppendHeader("Expires", "0");
            }
        }

        /// <summary>
        /// Gets the action queue for notifications and alerts
        /// </summary>
        public UIAlertNotifyContainer NotificationQueue
        {
            get { return this._notificationQueue; }
        }

        /// <summary>
        /// Initializes the page instance
        /// </summary>
        /// <param name="e">Passed event args</param>
        /// <remarks>
        /// Adds the post back container to the pages collection of controls
        /// </remarks>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Control state is required here so that the query string token is always saved, even
            // when viewstate is disabled.
            this.RegisterRequiresControlState(this);

            this.postBackCont = new PostBackContainer();

            // The fixed ID keeps the container's UniqueID stable, so generated postback scripts
            // find it on every request.
            this.postBackCont.ID = "__anonymousPB";
            this.postBackCont.PostBack += new CommandEventHandler(this.OnAnonymousPostBack);
            this.Controls.Add(this.postBackCont);
        }

        /// <summary>
        /// Page initialized and loaded completely, loads the required data
        /// </summary>
        /// <param name="e">Passed event args</param>
        protected override void OnLoadComplete(EventArgs e)
        {
            base.OnLoadComplete(e);
            if (this._clientFormValidate)
                ClientFormInputValidator.RegisterValidation(this, this.ClientFormValidateErrorText);
        }

        /// <summary>
        /// Gets the error text for client form validation
        /// </summary>
        protected abstract string ClientFormValidateErrorText { get; }

        /// <summary>
        /// Validates the posted query string token
        /// </summary>
        protected override void LoadControlState(object savedState)
        {
            Pair p = savedState as Pair;
            if (p != null)
            {
                // A null stored key means the original page had no query string. In that case the
                // check is skipped even if the query string has since been added.
                if (p.First != null)
                    if (this.IsPostBack || this.IsCallback)
                    {
                        string stored = (string)p.First;
                        string current = this.GetQueryStringValidationKey();
                        // A changed query string between render and postback throws, so posted
                        // state cannot be applied to different url parameters.
                        if (!string.Equals(stored, current))
                            throw new PostBackQueryStringMismatchException(stored, current);
                    }
                // The base state is unwrapped from the Pair before the base method sees it,
                // matching the layout written by SaveControlState.
                savedState = p.Second;
            }
            base.LoadControlState(savedState);
        }

        /// <summary>
        /// Stores the query string token
        /// </summary>
        protected override object SaveControlState()
        {
            // The stored layout is Pair(query key, base state). LoadControlState depends on this
            // order.
            return new Pair(this.GetQueryStringValidationKey(), base.SaveControlState());
        }

        /// <summary>
        /// Gets or sets the unique id of the related post back event for server side viewstate
        /// </summary>
        public Guid ViewStatePostBackUID { get; set; }

        /// <summary>
        /// Persists the viewstate by using appropriate provider
        /// </summary>
        /// <param name="viewState">Viewstate</param>
        /// <remarks>
        /// <para>Uses server side storage in case the <see cref="ServerSideViewStateProvider"/> is enabled
        /// and corresponding to chosen mode or interface setting</para>
        /// </remarks>
        protected override void SavePageStateToPersistenceMedium(object viewState)
        {
            // Falls back to the standard hidden field whenever the server-side provider is off or
            // not applicable for this page.
            if (!ServerSideViewStateProvider.Enabled(this))
            {
                base.SavePageStateToPersistenceMedium(viewState);
                return;
            }
            ServerSideViewStateProvider.Save(this, viewState);
        }

        /// <summary>
        /// Loads the viewstate from appropriate provider
        /// </summary>
        /// <returns>Viewstate</returns>
        /// <remarks>
        /// <para>Uses server side storage in case the <see cref="ServerSideViewStateProvider"/> is enabled
        /// and corresponding to chosen mode or interface setting</para>
        /// </remarks>
        protected override object LoadPageStateFromPersistenceMedium()
        {
            if (!ServerSideViewStateProvider.Enabled(this))
                return base.LoadPageStateFromPersistenceMedium();

            var vs = ServerSideViewStateProvider.Load(this);
            // A missing server-side state, for example one evicted from the cache or lost with the
            // session, sends the user to a dedicated page instead of continuing without state.
            if (vs == null)
            {
                this.RedirectToNoViewStatePage();
            }

            return vs;
        }

        protected abstract void RedirectToNoViewStatePage();

        /// <summary>
        /// Initializes the recursive page start, inner method
        /// </summary>
        public static void Refresh()
        {
            // Redirects the browser to the current url so the page starts over from a GET request.
            var ctx = HttpContext.Current;

            var p = HttpContext.Current.Handler as Page;
            bool maintainScrollPos = p != null && p.MaintainScrollPositionOnPostBack;
            var simpleRedirect = !maintainScrollPos;
            // A jsOnLoad parameter forces the editable-request path, so the parameter can be
            // removed from the url before redirecting.
            if (!String.IsNullOrEmpty(HttpContext.Current.Request.QueryString["jsOnLoad"]))
                simpleRedirect = false;

            if (simpleRedirect)
            {
                ctx.Response.Redirect(ctx.Request.Url.PathAndQuery, true);
                return;
            }

            var req = EditableRequest.CreateFromCurrent();

            if (maintainScrollPos)
            {
                var scrollX = ctx.Request.Form["__SCROLLPOSITIONX"];
                var scrollY = ctx.Request.Form["__SCROLLPOSITIONY"];

                // A zero scroll offset is not written into the url, which keeps it short.
                if (scrollX != "0")
                    req.QueryString["__sx"] = scrollX;

                // The Y offset is also written when it is zero but a non-zero __sy was already in
                // the url, so the stale value gets overwritten.
                if (scrollY != "0" || IsYScrollSet(req))
                    req.QueryString["__sy"] = scrollY;
            }

            req.QueryString.Remove("jsOnLoad");

            req.Redirect();
        }

        /// <summary>
        /// Checks if the scroll y position has been set
        /// </summary>
        private static bool IsYScrollSet(EditableRequest req)
        {
            var saved = req.QueryString["__sy"];
            if (String.IsNullOrEmpty(saved)) return false;
            if (saved == "0") return false;

            return true;
        }

        /// <summary>
        /// Handles the anonynous post back event
        /// </summary>
        protected virtual void OnAnonymousPostBack(object sender, CommandEventArgs e)
        {
            if (e.CommandName == "PAGE_REFRESH")
            {
                ParentPageBase.Refresh();
                return;
            }
        }

        /// <summary>
        /// Gets the javascript for the anonymous post back
        /// </summary>
        /// <param name="command">Command name</param>
        /// <param name="param">Custom parameter</param>
        /// <param name="includeJavascriptPrefix">Flag if to include the "javascript:" prefix</param>
        /// <returns>Javascript string</returns>
        public string getAnonymousPostBack(string command, object param, bool includeJavascriptPrefix)
        {
            return this.postBackCont.getPostBackJS(command, param, includeJavascriptPrefix);
        }

        /// <summary>
        /// Gets the unique post back container ID
        /// </summary>
        /// <returns>String identifier</returns>
        public string getAnonymousPostBackUniqueID()
        {
            return this.postBackCont.UniqueID;
        }

        /// <summary>
        /// Gets the javascript for the anonymous post back with a variable parameter
        /// </summary>
        /// <param name="command">Command name</param>
        /// <param name="variable">Custom parameter</param>
        /// <param name="includeJavascriptPrefix">Flag if to include the "javascript:" prefix</param>
        /// <returns>Javascript string</returns>
        public string getAnonymousPostBackVariable(string command, string variable, bool includeJavascriptPrefix)
        {
            return this.postBackCont.getPostBackJSVariable(command, variable, includeJavascriptPrefix);
        }

        /// <summary>
        /// Adds a tokenized data, needed as PostBack, on the same page
        /// </summary>
        public void AddSessionTokenized(object data, string key)
        {
            long token = this.SessionTokenizationProvider.AddTokenizedData(data, key);

            // The token is kept in ViewState, so only the page instance that stored the data can
            // read it back.
            this.ViewState["__{%" + key + "%}"] = token;
        }

        /// <summary>
        /// Gets the required tokenized data
        /// </summary>
        public TokenizedData GetSessionTokenized(string key)
        {
            var payload = this.SessionTokenizationProvider.GetTokenizedData(key);
            if (payload == null)
                return new TokenizedData(null, false);

            // A missing ViewState entry counts as token 0, and 0 is always treated as invalid.
            long token = (long)(this.ViewState["__{%" + key + "%}"] ?? (object)0L);
            // Session data stored by another page or tab carries a different token and is reported
            // as not found.
            if (token == 0 || payload.Token != token)
                return new TokenizedData(null, false);

            return new TokenizedData(payload.Data, true);
        }

        /// <summary>
        /// Removes a tokenized items
        /// </summary>
        public void RemoveSessionTokenized(string key)
        {
            this.SessionTokenizationProvider.RemoveTokenizedData(key);
        }

        /// <summary>
        /// Gets the query string token salt
        /// </summary>
        protected virtual string QueryStringTokenSalt => "QUERY_STRING_TOKEN_SALT";

        /// <summary>
        /// Gets the query string md5 key for protection against query string manipulation in the middle of the post back operation
        /// </summary>
        /// <returns>String value to compare</returns>
        private string GetQueryStringValidationKey()
        {
            // With no query string the key is null, so pages without parameters skip the tamper
            // check.
            if (Request.QueryString.Count == 0) return null;
            // Hash of the whole raw query string plus a salt. Reordering or re-encoding the
            // parameters therefore also counts as a mismatch.
            return HashProvider.getHashBase64(Request.QueryString.ToString() + QueryStringTokenSalt, eHashFunc.MD5);
        }
    }
}
