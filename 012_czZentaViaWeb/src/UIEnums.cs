namespace cz.ZentaVia.Web
{
    /// <summary>
    /// Hyperlink close condition
    /// </summary>
    public enum eAlertHyperlinkClickClose
    {
        /// <summary>
        /// Hyperlinks landing elsewhere wont close the window
        /// </summary>
        DoNotClose = 0,
        /// <summary>
        /// Landing on the hyperlinks in local domain will close the window
        /// </summary>
        CloseLocalOnly = 1,
        /// <summary>
        /// Opening in the new windows will close the alert
        /// </summary>
        CloseOnBlankOnly = 2,
        /// <summary>
        /// Always close on clicks
        /// </summary>
        CloseAlways = 3
    }

    /// <summary>
    /// Alert notify style
    /// </summary>
    public enum eAlertNotifyStyle
    {
        /// <summary>
        /// The lowercase names look like client-side style keys, so renaming them may break the
        /// client side.
        /// </summary>
        info = 1,
        question = 2,
        success = 3,
        warning = 4,
        error = 5
    }

    /// <summary>
    /// Alert position flag
    /// </summary>
    public enum eAlertPosition
    {
        Unspecified = 0,
        /// <summary>
        /// The tens digit is the vertical row (1 top, 2 center, 3 bottom) and the units digit the
        /// horizontal place (1 start, 2 middle, 3 end). For example, 31 is bottom_start.
        /// </summary>
        top = 12,
        top_start = 11,
        top_end = 13,
        center = 22,
        center_start = 21,
        center_end = 23,
        bottom = 32,
        bottom_start = 31,
        bottom_end = 33
    }
}
