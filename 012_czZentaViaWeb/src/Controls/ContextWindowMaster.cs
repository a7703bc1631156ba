/*
 * Master page for pages running inside a context window iframe. It wires the confirm button and
 * any page-supplied buttons to one Click event, switches between the data, error and rights
 * panels, and emits client script that sizes, closes or calls back into the parent window. A
 * handler that sets Success leads to ShowSuccess, which builds a call from the "callback" query
 * value and either closes the window or, with KeepOverlayOnSuccess, only runs the callback. At
 * pre-render a startup block sends unframed requests to the site root, maps Escape to a forced
 * close, defines cntx_resize and tells the parent the page loaded. Queued alerts go into the next
 * close or startup block that is built, then the queue is cleared.
 */
using cz.ZentaVia.Core.Extensions;
using cz.ZentaVia.Web.AspNet;
using cz.ZentaVia.Web.Javascript;
using cz.GarviZo.Error.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Text;
using System.Threading;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace cz.ZentaVia.Web.Controls
{
    public abstract class ContextWindowMaster : MasterPageBase, IContextLayout
    {
        /// <summary>
        /// Milliseconds passed to CntxWindowOverrideAspNet when ReEnableFormAfterPostback is true;
        /// 0 is passed otherwise.
        /// </summary>
        private const int REENABLEFORM_TIMEOUT = 2000;

        /// <summary>
        /// FormDataControl must not be null, because HideAllPanels and OnLoad set its Visible
        /// without a check. The error and rights controls may be null.
        /// </summary>
        protected abstract Control FormDataControl { get; }
        protected abstract Control FormErrorControl { get; }
        protected abstract Control FormRightsControl { get; }


        protected abstract WebControl ConfirmButton { get; }
        /// <summary>
        /// Filled in OnInit when the page implements IContextWindowButtonProvider, and stays null
        /// otherwise.
        /// </summary>
        private WebControl[] _customButtons = null;

        public abstract string Caption { set; }
        public abstract string SubCaption { set; }

        public static bool IsDebug { get { return false; } }

        /// <summary>
        /// ShowError and ShowRightsViolation clear this flag so that OnLoad on a first request does
        /// not switch back to the data panel.
        /// </summary>
        private bool pageLoadSuccess = true;

        protected virtual string ErrorContainerID{ get { return "contextwindow-error"; } }
        protected virtual string DataContainerID { get { return "contextwindow-container"; } }
        protected virtual string RightsContainerID { get { return "contextwindow-rights"; } }
        /// <summary>
        /// This value is inserted raw into the script as a JavaScript expression, so the default is
        /// the literal text null, not a C# null.
        /// </summary>
        protected virtual string ResizeTooBigCallback { get { return "null"; } }

        /// <summary>
        /// Name of a client function called with no arguments before the first cntx_resize. Null or
        /// empty skips the call.
        /// </summary>
        protected virtual string BeforeFirstResizeCallback { get { return null; } }

        /// <summary>
        /// Indikuje že kontextové okno se má zakrout, pokud se klikne mimo okno
        /// true - zavře se
        /// false - nic se nestane
        /// </summary>
        protected virtual bool CloseOnOutSideClick { get { return false; } }

        private List<UIAlertNotifyBag> _alertQueue = new List<UIAlertNotifyBag>();
        private List<string> _jsPreCloseScripts;


        #region SET OR GET

        private string _callback;

        protected string Callback
        {
            get
            {
                // Read lazily from the "callback" query value. A missing value becomes an empty
                // string, which suppresses the callback.
                if (this._callback == null) this._callback = Request.QueryString["callback"] ?? string.Empty;
                return this._callback;
            }
            set { this._callback = value; }
        }


        public bool CallCallbackOnClose
        {
            // These ViewState-backed flags read as false until set and keep their value across
            // postbacks.
            get { return (bool?)ViewState["__callcallbackonclose"] ?? false; }
            set { ViewState["__callcallbackonclose"] = value; }
        }


        public bool KeepOverlayOnSuccess
        {
            get { return (bool?)ViewState["__keepoverlayonsucccess"] ?? false; }
            set { ViewState["__keepoverlayonsucccess"] = value; }
        }


        public bool ReEnableFormAfterPostback
        {
            get { return (bool?)ViewState["__reenableafterpostback"] ?? false;  }
            set { ViewState["__reenableafterpostback"] = value; }
        }
        #endregion

        protected bool HasCustomButtons
        {
            get
            {
                if (this._customButtons == null || this._customButtons.Length == 0) return false;
                return true;
            }
        }


        private void HideAllPanels()
        {
            this.FormDataControl.Visible = false;

            if (this.FormErrorControl != null)
                this.FormErrorControl.Visible = false;

            if (this.FormRightsControl != null)
                this.FormRightsControl.Visible = false;

        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // Custom buttons are collected in OnInit so that OnLoad can attach the click handler
            // to them on every request, including postbacks.
            if (this.Page is IContextWindowButtonProvider) _customButtons = ((IContextWindowButtonProvider)this.Page).GetButtons();

            JQuery.RegisterClientScript(Page);

        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Handlers are attached before the IsPostBack return so that postback click events
            // reach OnClick.
            if (this.ConfirmButton != null)
                this.SetButtonClick(this.ConfirmButton);

            if (!_customButtons.IsNullOrEmpty())
            {
                for (int i = 0; i < _customButtons.Length; i++)
                {
                    this.SetButtonClick(_customButtons[i]);
                }
            }

            if (this.IsPostBack) return;

            // On first load only, and only when no error or rights panel was shown, the data panel
            // becomes the sole visible panel.
            if (pageLoadSuccess)
            {
                HideAllPanels();
                this.FormDataControl.Visible = true;
            }
        }



        private void SetButtonClick(WebControl cntrl)
        {
            var btn = cntrl as Button;
            if (btn != null)
            {
                // With UseSubmitBehavior set to false, the Button posts back through the ASP.NET
                // postback script instead of a native form submit.
                btn.UseSubmitBehavior = false;
                btn.Click += new EventHandler(OnClick);
                return;
            }

            // Any control that is neither a Button nor an IButtonControl is left without a
            // handler.
            var icbtn = cntrl as IButtonControl;
            if (icbtn != null)
            {
                icbtn.Click += new EventHandler(OnClick);
                return;
            }

           
        }

        private void OnClick(object sender, EventArgs e)
        {
            // Without a Click subscriber, a button click does nothing.
            if (_click == null) return;

            // ThreadAbortException, as raised by Response.Redirect inside a handler, is caught
            // without being reported. Other exceptions go to ErrorModule2 and their text goes to
            // ShowError.
            try
            {
                ContextWindowArgs args = new ContextWindowArgs();
                _click.Invoke(sender, args);

                if (args.Success)
                {
                    // Only a handler that sets Success triggers the close or callback path;
                    // otherwise the window stays as it is.
                    this.ShowSuccess(args.SuccessData);
                }
            }
            catch (ThreadAbortException) { return; }
            catch (Exception ex)
            {
                ErrorModule2.ProcessError(ex, this.Context, "OnClick");
                // IsDebug is always false, so only the exception message is shown.
                this.ShowError(IsDebug ? ex.ToString() : ex.Message);
            }
        }

 
        private string getCallBackCall(object data)
        {

            string callback = this.Callback;
            // An empty callback, or the text "null" in any case, means no callback and yields an
            // empty string.
            if (string.IsNullOrEmpty(callback) || string.Equals(callback, "null", StringComparison.OrdinalIgnoreCase)) return string.Empty;
            // Strings are JavaScript-encoded and double-quoted. Other values are written raw via
            // ToString(), and null adds no argument.
            string jsData = data == null ? string.Empty : data is string ? "\"" + System.Web.HttpUtility.JavaScriptStringEncode((string)data) + "\"" : data.ToString();                           

            // A callback without ')' (or starting with it) is a bare name: "reload" with data 5
            // gives "reload(5)", and with no data "reload()". Otherwise data goes inside the
            // parentheses: "reload()" gives "reload(5)" and "reload(1)" gives "reload(1, 5)". With
            // no data, such a callback is kept as is.
            int closeParenIndex = callback.IndexOf(')');

            // prazdne callback = funkce; pridame parametry
            if  (closeParenIndex <= 0)
            {
                callback = callback + "(" + jsData + ")";
            }
            else if (jsData.Length > 0)
            {
                int openParenIndex = callback.IndexOf('(');

                //je to prázdne
                if (openParenIndex + 1 == closeParenIndex) callback = callback.Insert(openParenIndex + 1, jsData);
                //doplnenie
                else callback = callback.Insert(closeParenIndex, ", " + jsData);

            }
                                  

            return callback;
        }


        protected void ShowSuccess(object data)
        {
            HideAllPanels();
            string callback = this.getCallBackCall(data);

            // The window closes when there is no callback or KeepOverlayOnSuccess is false. Only
            // when both are present does the callback run while the window stays open.
            if (string.IsNullOrWhiteSpace(callback) || !KeepOverlayOnSuccess)
            {
                CloseInteral(callback);
                return;
            }

            CallCallbackOnSuccess(callback);
        }

        protected virtual void ShowError(string message)
        {
            pageLoadSuccess = false;

            HideAllPanels();

            if (this.FormErrorControl == null) return;

            this.FormErrorControl.Visible = true;
            // The script resizes the parent window to fit the container named by ErrorContainerID.
            string startupJs = " $(document).ready(function () { cntx_resize('" + ErrorContainerID + "'); }); ";

            // The fixed key "error" means repeated calls register this script only once per page.
            this.Page.ClientScript.RegisterClientScriptBlock(typeof(ContextWindowMaster), "error", startupJs, true);
        }


        protected virtual void ShowRightsViolation(string message)
        {
            pageLoadSuccess = false;

            HideAllPanels();

            if (this.FormRightsControl == null) return;

            this.FormRightsControl.Visible = true;
            string startupJs = " $(document).ready(function () { cntx_resize('" + RightsContainerID + "'); }); ";

            this.Page.ClientScript.RegisterClientScriptBlock(typeof(ContextWindowMaster), "rights", startupJs, true);
        }


        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            Type insertType = typeof(Javascript.JavascriptNS);
            // The page-side script is an embedded resource registered against the shared
            // JavascriptNS type.
            this.Page.ClientScript.RegisterClientScriptResource(insertType, "cz.ZentaVia.Web.Controls.JS.cntxwindow-page.js");

            #region doplnenie startup js

            StringBuilder js = new StringBuilder();


            // Outside a frame, the page sends the browser to the application root.
            js.AppendFormat("if(!window.frameElement) window.location = '{0}';", ResolveUrl("~/"));

            // Key code 27 (Escape) asks the parent to force-close the window.
            js.Append("if (window.addEventListener != undefined) {\r\n" +
                    " 	window.addEventListener('keydown', function (e) {\r\n" +
                    " 		if (e.keyCode == 27) {\r\n" +
                    " 			parent.$('body').trigger('cntxwnd_forceclose');\r\n" +
                    " 		}\r\n" +
                    " 	});\r\n" +
                    " } ");

            if (this.CloseOnOutSideClick)
                js.Append(@" parent.simplemodal_overlay_click = function () { parent.$('body').trigger('cntxwnd_forceclose'); }; ");

            // cntx_resize measures the given container, or the data container by default, and only
            // the data container also passes ResizeTooBigCallback. The ready handler tells the
            // parent the page loaded; with no focus control, CntxWindowLoaded is called without
            // arguments.
            js.Append(" function cntx_redirectparent(u) { parent.location.href = u; } function cntx_resize(id) {  " +
                        " 	if (id == 'undefined' || id == null) id = '#" + this.DataContainerID + "'; " +
                        " 	else id = '#' + id; " +
                        "   var tooBigCallback = null; " +
                        "   if(id == '#" + this.DataContainerID + "') tooBigCallback = " + this.ResizeTooBigCallback + "; " +
                        "   var w = $(id).width(); " +
                        "	var h = $(id).height(); " +
                        "	window.parent.CntxWindowResize(w, h, tooBigCallback); " +
                        " } " +
                        " $(document).ready(function () {" +
                        string.Format("  CntxWindowOverrideAspNet({0}); ", this.ReEnableFormAfterPostback ? REENABLEFORM_TIMEOUT : 0 ) +
                        "  window.parent.CntxWindowLoaded(" + focusControlParam + ");" );

            if (!string.IsNullOrEmpty(this.BeforeFirstResizeCallback)) js.Append(this.BeforeFirstResizeCallback + "();" );

            js.Append(" 	cntx_resize();");

            // Scroll restoring is requested only on postback.
            if (this.IsPostBack)
            {
                js.Append("   CntxScrollRestore(); ");
            }


            js.Append(" }); ");

            // Queued alerts are appended after the ready handler, so they run when the block is
            // parsed, not on ready.
            RenderAlertQueue(js);

            this.Page.ClientScript.RegisterClientScriptBlock(typeof(ContextWindowMaster), "startup", js.ToString(), true);


          
            
            #endregion

            // With CallCallbackOnClose set, the callback call without data is written to the
            // hidden field __cntxWindowRequiresCallback.
            if (CallCallbackOnClose)
            {
                string callback = getCallBackCall(null);
                this.Page.ClientScript.RegisterHiddenField("__cntxWindowRequiresCallback", callback);
            }
                
        }

        private void RenderAlertQueue(StringBuilder js)
        {
            if (_alertQueue.Count <= 0) return;

            for (int i = 0; i < _alertQueue.Count; i++)
            {
                js.Append(jsAlertCall(_alertQueue[i]));
            }
            // Clearing the queue after writing keeps an alert from being written into both the
            // close block and the startup block.
            _alertQueue.Clear();
        }


        public string ButtonText
        {
            set
            {
                // Throws when there is no confirm button. An empty text hides the button instead
                // of changing its text.
                if (this.ConfirmButton == null) throw new InvalidOperationException("ConfirmButton has not been set");
                if (string.IsNullOrEmpty(value))
                {
                    this.ConfirmButton.Visible = false;
                    return;
                }
                ((IButtonControl)ConfirmButton).Text = value;
                this.ConfirmButton.Visible = true;

            }
        }

        public string ButtonCssClass
        {
            set
            {
                if (ConfirmButton == null) throw new InvalidOperationException("ConfirmButton has not been set");                
                ConfirmButton.CssClass = value;
            }
        }


        public string ButtonIcon
        {
            get
            {
                return (string)ViewState["__cntx_btn_icon"];
            }
            set
            {
                ViewState["__cntx_btn_icon"] = value;         
            }
        }

        public string ButtonOnClientClick
        {
            set
            {
                if (this.ConfirmButton == null) throw new InvalidOperationException("ConfirmButton has not been set");

                if (this.ConfirmButton is Button)
                {
                    var btn = ConfirmButton as Button;
                    btn.OnClientClick = value;
                    return;
                }

                if (this.ConfirmButton is LinkButton)
                {
                    var btn = ConfirmButton as LinkButton;
                    btn.OnClientClick = value;
                    return;
                }

                // Only Button and LinkButton are handled; any other confirm button type throws.
                throw new NotImplementedException("ConfirmBotton control type");
           }
        }


        public void Alert(string message)
        {
            _alertQueue.Add(new UIAlertNotifyBag(eAlertNotifyStyle.warning, message));
        }

        public void Alert(eAlertNotifyStyle style, string caption)
        {
            this.Alert(style, caption, null);
        }

        public void Alert(eAlertNotifyStyle style, string caption, string message)
        {
            _alertQueue.Add(new UIAlertNotifyBag(style, caption) { Text = message });
        }

        public void Alert(UIAlertNotifyBag alert)
        {
            _alertQueue.Add(alert);
        }



        public void Notify(eAlertNotifyStyle style, string caption)
        {
            this.Notify(style, caption, null);
        }

        public virtual void Notify(eAlertNotifyStyle style, string caption, string message)
        {
            throw new NotImplementedException();
        }


        protected virtual string jsAlertCall(UIAlertNotifyBag bag)
        {
            // Caption and text are joined with no separator and escaped with
            // SecurityElement.Escape before being placed in a single-quoted alert.
            return "window.alert('" + SecurityElement.Escape(bag.Caption + bag.Text) + "');";
        }


        /// <summary>
        /// Scripts run in registration order inside wndclose, before the parent is asked to close.
        /// </summary>
        public void RegisterPreCloseScript(string js)
        {
            if (this._jsPreCloseScripts == null)
                _jsPreCloseScripts = new List<string>();

            _jsPreCloseScripts.Add(js);
        }

        public void Close(bool callCallback, object callbackParam)
        {
            // When callCallback is false, null is passed, and JavaScriptStringEncode turns it into
            // an empty string.
            string callback = callCallback ? getCallBackCall(callbackParam) : null;
            CloseInteral(callback);            
        }

        public void CloseInteral(string callBackJS)
        {
            StringBuilder js = new StringBuilder();

            js.Append(" function wndclose() { " );

            if (this._jsPreCloseScripts != null && _jsPreCloseScripts.Count > 0)
            {
                foreach (var sc in _jsPreCloseScripts)
                {
                    js.Append(sc);
                }
            }

            // The callback code is passed to the parent's CntxWindowClose as an encoded string
            // argument.
            js.AppendFormat("   window.parent.CntxWindowClose('{0}'); ", System.Web.HttpUtility.JavaScriptStringEncode(callBackJS));
            js.Append(" } ");

            RenderAlertQueue(js);

            // setTimeout with 0 defers wndclose until the rest of this script, including the
            // alerts written above, has run.
            js.Append(" setTimeout(wndclose, 0); ");
            // CallCallbackOnSuccess registers under the same "close" key, so within one request
            // only the first of the two registrations takes effect.
            this.Page.ClientScript.RegisterClientScriptBlock(typeof(ContextWindowMaster), "close", js.ToString(), true);
        }

        private void CallCallbackOnSuccess(string callBackJS)
        {
            StringBuilder js = new StringBuilder();

            js.Append(" function wndclose() {" +
                   "    window.parent.CntxWindowCallback('" + System.Web.HttpUtility.JavaScriptStringEncode(callBackJS) + "');  } "
                   );

            RenderAlertQueue(js);
            js.Append(" setTimeout(wndclose, 0); ");
            this.Page.ClientScript.RegisterClientScriptBlock(typeof(ContextWindowMaster), "close", js.ToString(), true);
        }


        public void RedirectParent(String url)
        {
            if (String.IsNullOrEmpty(url)) return;
            // Application-relative URLs such as "~/Home.aspx" are resolved before being passed to
            // cntx_redirectparent.
            if (url.StartsWith("~")) url = this.ResolveUrl(url);

            string js = string.Format("cntx_redirectparent(\"{0}\");", url);
            // As a startup script, this call is rendered at the end of the form, after the script
            // block that defines cntx_redirectparent.
            this.Page.ClientScript.RegisterStartupScript(typeof(Web.Javascript.JavascriptNS), "__cntxParentRedirect", js, true);

        }

        public void RightsViolation(string message)
        {
            ShowRightsViolation(message);
        }

        #region Events

        /// <summary>
        /// A single delegate is shared by every wired button, so all subscribers run on each click.
        /// </summary>
        private EventHandler<ContextWindowArgs> _click = null;

        public event EventHandler<ContextWindowArgs> Click
        {
            add { _click += value; }
            remove { _click -= value; }
        }

        #endregion

        protected string focusControlParam
        {
            get
            {
                // The client ID is quoted for the CntxWindowLoaded call; null makes that call have
                // no argument.
                if (this.focusControl != null) return "'" + this.focusControl.ClientID + "'";
                else return null;
            }
        }

        public void SetFocus(WebControl cntrl)
        {
            this.focusControl = cntrl;
        }

        private WebControl focusControl;
        #region Redirect

        public void Redirect(string url)
        {
            Redirect(url, true);
        }

        public void Redirect(string url, bool preserveCallback)
        {
            // The current callback is appended as is. For example, "Next.aspx?id=3" with callback
            // "reload" becomes "Next.aspx?id=3&callback=reload".
            if (preserveCallback && !string.IsNullOrEmpty(this.Callback))
            {
                if (url.IndexOf('?') >= 0) url = url + "&callback=" + this.Callback;
                else url = url + "?callback=" + this.Callback;
            }

      

            RedirectInternal(url);
        }

        public void Redirect(string url, string callback)
        {
            // An empty callback falls back to a redirect that does not preserve the current
            // callback.
            if (string.IsNullOrEmpty(callback))
            {
                Redirect(url, false);
                return;
            }

            if (url.IndexOf('?') >= 0) url = url + "&callback=" + callback;
            else url = url + "?callback=" + callback;

            RedirectInternal(url);

        }

        protected virtual void RedirectInternal(string url)
        {
            // Response.Redirect with a single argument ends the request by raising
            // ThreadAbortException, which OnClick catches.
            Response.Redirect(url);
        }

        protected virtual void TransferInternal(string url)
        {
            // With preserveForm set to true, the posted form and query string stay available to
            // the target page.
            Server.Transfer(url, true);
        }

        #endregion

        #region Transfer

        public void Transfer(string url)
        {
            Transfer(url, true);
        }

        public void Transfer(string url, bool preserveCallback)
        {
            if (preserveCallback && !string.IsNullOrEmpty(this.Callback))
            {
                if (url.IndexOf('?') >= 0) url = url + "&callback=" + this.Callback;
                else url = url + "?callback=" + this.Callback;
            }

            TransferInternal(url);

        }

        /// <summary>
        /// Follows the same callback rules as Redirect, but hands the request to the target page on
        /// the server.
        /// </summary>
        public void Transfer(string url, string callback)
        {
            if (string.IsNullOrEmpty(callback))
            {
                Transfer(url, false);
                return;
            }

            if (url.IndexOf('?') >= 0) url = url + "&callback=" + callback;
            else url = url + "?callback=" + callback;

            TransferInternal(url);
        }

        #endregion

    }
}
