/*
 * Attaches tooltips to other controls through a jQuery tooltip call. Add stores one message per
 * target ClientID, and a later Add for the same control replaces the earlier one. OnLoad registers
 * jQuery, the tooltip CSS and the script resource once per page, guarded by the script include.
 * OnPreRender then emits one startup script per ToolTip instance. Messages travel through view
 * state as a chain of Triplets.
 */
using System.Collections.Generic;
using System.Web.UI.WebControls;
using cz.ZentaVia.Web.Javascript;
using System.Text;
using System.Web;
using System.Web.UI;

namespace cz.ZentaVia.Web.Controls {

    public class ToolTip : Control {

        private Dictionary<string, ToolTipMessage> _messages = new Dictionary<string, ToolTipMessage>();
        private string _cssUrl;

        [Themeable( true)]
        public bool Animation { get; set; }

        [Themeable(true)]
        public eToolTipPosition Position { get; set; }

        [Themeable( true)]
        public string CssUrl {
            get { return _cssUrl; }
            set { _cssUrl = value; }
        }

        public bool Html { get; set; }
        public string Container { get; set; }


        public ToolTip() : base() {
            Animation = false;
            Position = eToolTipPosition.Right;
            Html = false;
            Container = null;
        }

        public void Add(Control cntrl, string message) {
            // Uses the current Position property and Hover as the trigger.
            Add(cntrl, new ToolTipMessage(message, eToolTipTrigger.Hover, Position));
        }

        public void Add(Control cntrl, ToolTipMessage message) {
            // The key is the ClientID at call time; Remove looks it up the same way.
            string clientID = cntrl.ClientID;
            if (_messages.ContainsKey(clientID))
                _messages[clientID] = message;
            else
                _messages.Add(clientID, message);
        }

        public void Remove(Control cntrl) {
            _messages.Remove(cntrl.ClientID);
        }

        protected override void OnLoad(System.EventArgs e) {
            base.OnLoad(e);

            if (Page.ClientScript.IsClientScriptIncludeRegistered(typeof(JavascriptNS), "cz.ZentaVia.Web.Controls.JS.tooltip.js")) return;

            JQuery.RegisterClientScript(Page);

            string cssUrl;
            // An empty CssUrl falls back to the embedded stylesheet; a set value is resolved
            // against this control.
            if (string.IsNullOrEmpty(_cssUrl))
                cssUrl = Page.ClientScript.GetWebResourceUrl(typeof(JavascriptNS), "cz.ZentaVia.Web.Controls.CSS.tooltip.css");
            else
                cssUrl = ResolveUrl(_cssUrl);
            HeadLinkCss.RegisterHeadCss(cssUrl, Page);

            Page.ClientScript.RegisterClientScriptResource(typeof(JavascriptNS), "cz.ZentaVia.Web.Controls.JS.tooltip.js");
        }

        protected override void OnPreRender(System.EventArgs e) {
            base.OnPreRender(e);
            if (_messages.Count <= 0) return;

            // Keyed by this control's ClientID, so each ToolTip registers its own script once.
            string script = "ToolTip-#" + ClientID;
            if (Page.ClientScript.IsStartupScriptRegistered(typeof(JavascriptNS), script)) return;

            StringBuilder js = new StringBuilder();

            js.Append("$(document).ready(function() { ");

            AppendJavaScriptOptions(js);

            foreach (string toolTipClientID in _messages.Keys)
                AppendTooltip(toolTipClientID, _messages[toolTipClientID], js);

            js.Append(" }); ");


            Page.ClientScript.RegisterStartupScript(typeof(JavascriptNS), script, js.ToString(), true);
        }

        private void AppendJavaScriptOptions(StringBuilder js) {
            // Example output: " var tt1_options = {  animation: false,  html: false,  container:
            // false }; " with container written as a quoted string when set.
            js.AppendFormat(" var {0}_options = {{ ", ClientID);
            js.AppendFormat(" animation: {0}, ", Animation ? "true" : "false");
            js.AppendFormat(" html: {0}, ", Html ? "true" : "false");
            js.AppendFormat(" container: {0}", string.IsNullOrEmpty(Container) ? "false" : "'" + Container + "'");
            js.Append(" }; ");
        }

        private void AppendTooltip(string toolTipClientID, ToolTipMessage message, StringBuilder js) {
            // One options object is shared by all targets; placement, title and trigger are
            // overwritten just before each element's tooltip call.
            string opt = ClientID + "_options";
            js.AppendFormat("{0}.placement = '{1}';", opt, message.Position.ToString().ToLower());
            js.AppendFormat("{0}.title = '{1}';", opt, HttpUtility.JavaScriptStringEncode(message.Title));
            // Name text with ", " separators becomes space-separated words, so "Hover, Click"
            // becomes "hover click".
            js.AppendFormat("{0}.trigger = '{1}';", opt, message.Trigger.ToString().ToLower().Replace(", ", " ")); // Podpora vice svazku mezi sebou

            js.AppendFormat("$('#{0}').tooltip({1});", toolTipClientID, opt);
        }


        /// <summary>
        /// Always saves a Pair; the message part is null when there are no messages.
        /// </summary>
        protected override object SaveViewState() {
            object baseState = base.SaveViewState();
            Triplet state = SerializeMessages();

            return new Pair(baseState, state);
        }

        protected override void LoadViewState(object savedState) {
            // Non-Pair state goes straight to the base control, leaving messages untouched.
            if (!(savedState is Pair)) {
                base.LoadViewState(savedState);
                return;
            }

            Pair data = (Pair)savedState;
            base.LoadViewState(data.First);
            DeserializeMessages((Triplet)data.Second);
        }

        /// <summary>
        /// Builds a linked chain in which each Triplet holds key, message and next link. Example:
        /// messages A and B give Triplet(A, mA, Triplet(B, mB, null)); no messages give null.
        /// </summary>
        private Triplet SerializeMessages() {
            Triplet state = null;

            Triplet item = state;
            foreach (string toolTipClientID in _messages.Keys) {
                if (item == null) {
                    item = new Triplet();
                    state = item;
                }
                else {
                    item.Third = new Triplet();
                    item = (Triplet)item.Third;
                }

                item.First = toolTipClientID;
                item.Second = _messages[toolTipClientID];
            }

            return state;
        }

        private void DeserializeMessages(Triplet data) {
            // Messages added before state loads are dropped; the chain then rebuilds the
            // dictionary until the null link.
            _messages.Clear();

            while (data != null) {
                _messages.Add((string)data.First, (ToolTipMessage)data.Second);
                data = (Triplet)data.Third;
            }
        }
    }


    /// <summary>
    /// Serializable so instances can be stored in view state through SerializeMessages.
    /// </summary>
    [System.Serializable]
    public class ToolTipMessage {
        public eToolTipTrigger Trigger { get; set; }
        public eToolTipPosition Position { get; set; }
        public string Title { get; set; }

        /// <summary>
        /// Defaults to a hover trigger on the right.
        /// </summary>
        public ToolTipMessage(string title) {
            Trigger = eToolTipTrigger.Hover;
            Position = eToolTipPosition.Right;
            Title = title;
        }

        public ToolTipMessage(string title, eToolTipTrigger trigger, eToolTipPosition position) {
            Trigger = trigger;
            Position = position;
            Title = title;
        }
    }
}
