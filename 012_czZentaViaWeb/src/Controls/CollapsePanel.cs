/*
 * Renders a panel made of a header, a content div that holds the declared inner markup, and an
 * optional footer, whose content can be collapsed. Clicking the header or its image either calls
 * the client function im_cp_expcol or posts back "EXPAND". RaisePostBackEvent handles that by
 * flipping the state. The collapsed state is also written into a hidden field named ClientID plus
 * "_hf" and read back in LoadPostData. It is kept in control state together with Collapsable,
 * ShowFooter and AutoPostBack. Both the postback and the hidden-field path raise CollapsedChanged,
 * with GenericEventArgs carrying the new value.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Web.UI;
using System.Web.UI.WebControls;
using cz.ZentaVia.Web.Controls.Design;

namespace cz.ZentaVia.Web.Controls
{
    /// <summary>
    /// ParseChildren(false) with PersistChildren(true) turns inner markup into child controls,
    /// which render between RenderBeginTag and RenderEndTag inside the content div.
    /// </summary>
    [Designer(typeof(CollapsePanelDesigner))]
    [ToolboxBitmap(typeof(CollapsePanel), "Images.collapsepanel.gif")]
    [ToolboxData("<{0}:CollapsePanel runat=\"server\"></{0}:CollapsePanel>")]
    [ParseChildren(false)]
    [PersistChildren(true)]
    [Themeable(true)]
    public class CollapsePanel : WebControl, INamingContainer, IPostBackDataHandler, IPostBackEventHandler
    {
        #region ctors

        public CollapsePanel()
        {
        }

        #endregion

        #region css names

        private string _cssClassHeader = "pheader";

        [Category("Appearance"), DefaultValue("pheader")]
        public string CssClassHeader
        {
            get { return _cssClassHeader; }
            set { _cssClassHeader = value; }
        }

        private string _cssClassHeaderText = "pcaption";

        [Category("Appearance"), DefaultValue("pcaption")]
        public string CssClassHeaderText
        {
            get { return _cssClassHeaderText; }
            set { _cssClassHeaderText = value; }
        }

        /// <summary>
        /// Class of the div around the toggle image; that div is rendered only when an image URL is
        /// set.
        /// </summary>
        private string _cssClassHeaderControl = "pcontrols";

        [Category("Appearance"), DefaultValue("pcontent")]
        public string CssClassHeaderControl
        {
            get { return _cssClassHeaderControl; }
            set { _cssClassHeaderControl = value; }
        }

        private string _cssClassFooter = "pfooter";

        [Category("Appearance"), DefaultValue("pfooter")]
        public string CssClassFooter
        {
            get { return _cssClassFooter; }
            set { _cssClassFooter = value; }
        }

        /// <summary>
        /// No default, so unless set the inner footer div carries no class attribute.
        /// </summary>
        private string _cssClassFooterText;

        [Category("Appearance")]
        public string CssClassFooterText
        {
            get { return _cssClassFooterText; }
            set { _cssClassFooterText = value; }
        }

        private string _cssClassContent = "pcontent";

        [Category("Appearance"), DefaultValue("pcontent")]
        public string CssClassContent
        {
            get { return _cssClassContent; }
            set { _cssClassContent = value; }
        }

        #endregion

        #region public properties

        /// <summary>
        /// When false, no click handler and no toggle image are rendered. Stored in control state.
        /// </summary>
        private bool _collapsable = true;

        [Category("Collapse / Expand"), Themeable(false)]
        public bool Collapsable
        {
            get { return _collapsable; }
            set { _collapsable = value; }
        }

        /// <summary>
        /// True hides the content and footer divs with display:none at render time. Stored in
        /// control state and updated from the hidden field or an EXPAND postback.
        /// </summary>
        private bool _collapsed;

        [Category("Collapse / Expand"), Bindable(true), Themeable(false)]
        public bool Collapsed
        {
            get { return _collapsed; }
            set { _collapsed = value; }
        }

        /// <summary>
        /// Chooses a server postback ("EXPAND") over the client im_cp_expcol call for the click
        /// handler.
        /// </summary>
        private bool _autoPostBack;

        [Category("Collapse / Expand"), Themeable(false)]
        public bool AutoPostBack
        {
            get { return _autoPostBack; }
            set { _autoPostBack = value; }
        }

        private string _expandImageUrl;

        [Category("Collapse / Expand"),
         Editor("System.Web.UI.Design.ImageUrlEditor", typeof (UITypeEditor)), UrlProperty, DefaultValue("")]
        public string ExpandImageUrl
        {
            get { return _expandImageUrl; }
            set { _expandImageUrl = value; }
        }

        private string _collapseImageUrl;

        [Category("Collapse / Expand"),
         Editor("System.Web.UI.Design.ImageUrlEditor", typeof (UITypeEditor)), UrlProperty, DefaultValue("")]
        public string CollapseImageUrl
        {
            get { return _collapseImageUrl; }
            set { _collapseImageUrl = value; }
        }

        /// <summary>
        /// HeaderClick puts the handler on the header div; PicClick puts it only on the image. With
        /// PicClick and no image URLs, nothing carries the handler.
        /// </summary>
        private eCollapseEvent _collEvent = eCollapseEvent.HeaderClick;

        [Category("Collapse / Expand"), DefaultValue(eCollapseEvent.HeaderClick), Themeable(false)]
        public eCollapseEvent CollapseEvent
        {
            get { return _collEvent; }
            set { _collEvent = value; }
        }

        [Category("Appearance"), Bindable(true), Themeable(false)]
        public string HeaderText
        {
            get { return (string) ViewState["headertxt"]; }
            set { ViewState["headertxt"] = value; }
        }

        [Category("Appearance"), Themeable(false)]
        public string FooterText
        {
            get { return (string) ViewState["footertxt"]; }
            set { ViewState["footertxt"] = value; }
        }

        private bool _showFooter;

        [Category("Appearance"), DefaultValue(false), Themeable(false)]
        public bool ShowFooter
        {
            get { return _showFooter; }
            set { _showFooter = value; }
        }

        #endregion

        #region overriden methods

        /// <summary>
        /// Control state registration makes SaveControlState and LoadControlState run even with
        /// view state disabled. RegisterRequiresPostBack makes LoadPostData run although no form
        /// field is named after UniqueID.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            Page.RegisterRequiresControlState(this);
            Page.RegisterRequiresPostBack(this);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Re-registered on every render with the current state, "1" when collapsed and "0"
            // otherwise; LoadPostData reads it back under the same name.
            Page.ClientScript.RegisterHiddenField(ClientID + "_hf", _collapsed ? "1" : "0");
            Page.ClientScript.RegisterClientScriptResource(typeof (CollapsePanel),
                "cz.ZentaVia.Web.Controls.JS.collapsepanel.js");
        }

        protected override object SaveControlState()
        {
            var baseObject = base.SaveControlState();
            // The array order is the contract with LoadControlState: collapsable, collapsed,
            // showFooter, autoPostBack.
            var myObject = new[] {_collapsable, _collapsed, _showFooter, _autoPostBack};

            return new Pair(myObject, baseObject);
        }

        protected override void LoadControlState(object savedState)
        {
            if (savedState != null)
            {
                // State that is not a Pair goes to the base class unchanged; null state leaves all
                // fields as they are.
                var states = savedState as Pair;
                if (states != null)
                {
                    var myObj = (bool[]) states.First;
                    _collapsable = myObj[0];
                    _collapsed = myObj[1];
                    _showFooter = myObj[2];
                    _autoPostBack = myObj[3];

                    base.LoadControlState(states.Second);
                }
                else
                    base.LoadControlState(savedState);
            }
        }

        #endregion

        #region render methods

        /// <summary>
        /// Must run before the RenderBeginTag of the element meant to carry the onclick, because
        /// HtmlTextWriter attaches queued attributes to the next opened tag.
        /// </summary>
        private void AddCollapseAttributes(HtmlTextWriter writer)
        {
            if (_autoPostBack)
            {
                var options = new PostBackOptions(this, "EXPAND") { AutoPostBack = true };

                writer.AddAttribute(HtmlTextWriterAttribute.Onclick, Page.ClientScript.GetPostBackEventReference(options));
            }
            else
                writer.AddAttribute(HtmlTextWriterAttribute.Onclick, string.Format("im_cp_expcol('{0}');", ClientID));
        }

        /// <summary>
        /// Writes the header div containing a caption div and, when collapsible with at least one
        /// image URL, a controls div holding the toggle image.
        /// </summary>
        protected virtual void RenderHeader(HtmlTextWriter writer)
        {
            if (_collEvent == eCollapseEvent.HeaderClick && _collapsable)
            {
                AddCollapseAttributes(writer);
                writer.AddStyleAttribute(HtmlTextWriterStyle.Cursor, "pointer");
            }
            if (!string.IsNullOrEmpty(_cssClassHeader))
                writer.AddAttribute(HtmlTextWriterAttribute.Class, _cssClassHeader);
            writer.RenderBeginTag(HtmlTextWriterTag.Div);

            if (!string.IsNullOrEmpty(_cssClassHeaderText))
                writer.AddAttribute(HtmlTextWriterAttribute.Class, _cssClassHeaderText);
            writer.RenderBeginTag(HtmlTextWriterTag.Div);
            writer.Write(HeaderText);
            writer.RenderEndTag();

            if (_collapsable)
            {
                if (!string.IsNullOrEmpty(_collapseImageUrl) || !string.IsNullOrEmpty(_expandImageUrl))
                {
                    if (!string.IsNullOrEmpty(_cssClassHeaderControl))
                        writer.AddAttribute(HtmlTextWriterAttribute.Class, _cssClassHeaderControl);
                    writer.RenderBeginTag(HtmlTextWriterTag.Div);

                    // Example: when collapsed, src is the expand image and otherwise the collapse
                    // image. Both URLs are also written as im_csrc and im_esrc attributes.
                    writer.AddAttribute(HtmlTextWriterAttribute.Src,
                        _collapsed ? ResolveUrl(_expandImageUrl) : ResolveUrl(_collapseImageUrl));
                    writer.AddAttribute("im_csrc", ResolveUrl(_collapseImageUrl));
                    writer.AddAttribute("im_esrc", ResolveUrl(_expandImageUrl));
                    writer.AddStyleAttribute(HtmlTextWriterStyle.Cursor, "pointer");
                    writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_img");

                    if (_collEvent == eCollapseEvent.PicClick)
                        AddCollapseAttributes(writer);
                    writer.RenderBeginTag(HtmlTextWriterTag.Img);
                    writer.RenderEndTag();
                    writer.RenderEndTag();
                }
            }

            writer.RenderEndTag();
        }

        /// <summary>
        /// Footer div with id ClientID plus "_ft", hidden while collapsed, wrapping FooterText in
        /// an inner div.
        /// </summary>
        public virtual void RenderFooter(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_ft");
            if (!string.IsNullOrEmpty(_cssClassFooter))
                writer.AddAttribute(HtmlTextWriterAttribute.Class, _cssClassFooter);
            if (_collapsed)
                writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");

            writer.RenderBeginTag(HtmlTextWriterTag.Div);

            if (!string.IsNullOrEmpty(_cssClassFooterText))
                writer.AddAttribute(HtmlTextWriterAttribute.Class, _cssClassFooterText);
            writer.RenderBeginTag(HtmlTextWriterTag.Div);

            writer.Write(FooterText);
            writer.RenderEndTag();
            writer.RenderEndTag();
        }

        /// <summary>
        /// Opens the outer div with the WebControl attributes, writes the header, then opens the
        /// content div with id ClientID plus "_cnt". RenderEndTag relies on both divs still being
        /// open.
        /// </summary>
        public override void RenderBeginTag(HtmlTextWriter writer)
        {
            AddAttributesToRender(writer);
            writer.RenderBeginTag(HtmlTextWriterTag.Div);

            RenderHeader(writer);

            if (!string.IsNullOrEmpty(_cssClassContent))
                writer.AddAttribute(HtmlTextWriterAttribute.Class, _cssClassContent);
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_cnt");

            if (_collapsed)
                writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");

            writer.RenderBeginTag(HtmlTextWriterTag.Div);
        }

        /// <summary>
        /// Closes the content div first, then writes the footer outside it, and finally closes the
        /// outer div.
        /// </summary>
        public override void RenderEndTag(HtmlTextWriter writer)
        {
            writer.RenderEndTag();

            if (_showFooter)
                RenderFooter(writer);

            writer.RenderEndTag();
        }

        #endregion

        #region events

        public event EventHandler<GenericEventArgs<bool>> CollapsedChanged;

        /// <summary>
        /// Passes the already-updated _collapsed, so handlers see the new state.
        /// </summary>
        protected virtual void OnCollapsedChanged()
        {
            if (CollapsedChanged != null)
                CollapsedChanged(this, new GenericEventArgs<bool>(_collapsed));
        }

        #endregion

        #region IPostBackDataHandler Members

        // the collapsed state is posted back in a hidden field, so LoadPostData is called
        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            // The field is registered under the client ID (OnPreRender), which differs from the
            // postback key inside naming containers.
            var postedValue = postCollection[ClientID + "_hf"];

            // A missing or empty field reports no change and keeps the state loaded from control
            // state.
            if (string.IsNullOrEmpty(postedValue))
                return false;
            else
            {
                // Only "1" means collapsed; "0" or any other text means expanded.
                var collapsed = postedValue == "1";
                if (collapsed != _collapsed)
                {
                    _collapsed = collapsed;
                    // Returning true makes the page call RaisePostDataChangedEvent later in the
                    // request, which raises CollapsedChanged.
                    return true;
                }
                return false;
            }
        }

        public void RaisePostDataChangedEvent()
        {
            OnCollapsedChanged(); // if postback, call OnCollapsedChanged       
        }

        #endregion

        #region IPostBackEventHandler Members

        public void RaisePostBackEvent(string eventArgument)
        {
            // Only "EXPAND" is handled; it flips the state whatever its current value and raises
            // CollapsedChanged. Other arguments are ignored.
            if (eventArgument == "EXPAND")
            {
                _collapsed = !_collapsed; // every time postback is rised, change _collapsed value
                OnCollapsedChanged();
            }
        }

        #endregion
    }

    /// <summary>
    /// Event data holding one read-only value set in the constructor; CollapsePanel passes the new
    /// collapsed flag.
    /// </summary>
    public class GenericEventArgs<T> : EventArgs
    {
        protected T _data;

        public T Data
        {
            get { return _data; }
        }

        public GenericEventArgs(T value)
        {
            _data = value;
        }
    }
}
