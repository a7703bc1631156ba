/*
 * Contract for the layout hosting a context window: write-only settings for captions, the button
 * and closing behaviour, plus alerts, notifications, closing, redirect and transfer operations and
 * a Click event carrying ContextWindowArgs.
 */
using System;
using System.Web.UI.WebControls;

namespace cz.ZentaVia.Web.Controls
{
    public  interface IContextLayout
    {
        /// <summary>
        /// Every property here has only a setter, so callers cannot read values back through this
        /// interface.
        /// </summary>
        String Caption { set; }

        String SubCaption { set; }

        String ButtonText { set; }

        String ButtonCssClass { set; }

        String ButtonIcon { set; }

        String ButtonOnClientClick { set; }

        Boolean CallCallbackOnClose { set; }

        Boolean ReEnableFormAfterPostback { set; }

        Boolean KeepOverlayOnSuccess { set; }

        void Alert(String message);

        void Alert(eAlertNotifyStyle style, String caption);

        void Alert(eAlertNotifyStyle style, String caption, String message);

        void Alert(UIAlertNotifyBag alert);

        void Notify(eAlertNotifyStyle style, String caption);

        void Notify(eAlertNotifyStyle style, String caption, String message);

        void Close(Boolean callCallback, object callbackParam);

        void RightsViolation(String message);

        void RedirectParent(String url);

        void SetFocus(WebControl cntrl);

        event EventHandler<ContextWindowArgs> Click;

        /// <summary>
        /// Three overloads: url only, url with a keepPostback flag, or url with a callback string.
        /// </summary>
        void Redirect(String url);
        void Redirect(String url, Boolean keepPostback);
        void Redirect(String url, String callback);

        /// <summary>
        /// Transfer has the same three overload shapes as Redirect.
        /// </summary>
        void Transfer(String url);
        void Transfer(String url, Boolean keepPostback);
        void Transfer(String url, String callback);
    }
}
