/*
 * HTML fragments for the menu markup, written as composite format strings whose {n} placeholders
 * are meant to be filled with string.Format. The pieces nest by hand: MENU_START_FORMAT opens a
 * div and a ul that MENU_END closes together, each item goes between an item start format and
 * ITEM_END, and each SUBMENU_START is closed by SUBMENU_END.
 */
namespace cz.ZentaVia.Components.Menu.Constants
{
    internal static class HtmlNewDesignConstants
    {
        //CSS class notation in following constants is according .scss formating

        public const string MENU_COLLAPSED_CLASS = "slide";
        /// <summary>
        /// {0} is an extra class such as MENU_COLLAPSED_CLASS.
        /// </summary>
        public const string MENU_START_FORMAT = "<div class=\"menu {0}\" id=\"menu\"><ul>";
        public const string MENU_END = "</ul></div>";

        /// <summary>
        /// {1} builds the id "menu{1}_1", which pairs with "menu{1}" from ITEM_SUBMENU_START_FORMAT
        /// when both get the same value.
        /// </summary>
        public const string SUBMENU_START = "<ul class=\"menu_submenu {0}\" id=\"menu{1}_1\" style=\"top: 0px;\">";
        public const string ITEM_COLLAPSED_CLASS = "collapsed";
        /// <summary>
        /// Placeholders are out of order: {0} is the image markup (for example IMG_FORMAT filled),
        /// {1} a class repeated on all three spans, {2} the text.
        /// </summary>
        public const string IMG_WRAP_FORMAT = "<span class=\"menu_item-img {1}\"><span class=\"menu_item-img_center {1}\">{0}</span><span class=\"menu_item-img_text {1}\">{2}</span></span>";
        public const string IMG_FORMAT = "<img src=\"{0}\" alt=\"menu icon\" />";

        /// <summary>
        /// {0} is raw attribute text put inside the tag, such as class="...".
        /// </summary>
        public const string ITEM_SUBMENU_START_FORMAT = "<li {0} id=\"menu{1}\">";
        public const string ITEM_START_FORMAT = "<li {0} >";
        public const string ITEM_END = "</li>";
        public const string AHREF_START = "<a {0} >";
        public const string AHREF_END = "</a>";

        public const string SUBMENU_END = "</ul>";

        public const string ITEM_CONTENT = "<span class=\"menu_item-name\">{0}</span>";
        public const string ITEM_CONTENT_WITH_ARROW = "<span class=\"menu_item-name\">{0}<span class=\"menu_item-arrow\"></span></span>";
        public const string SEPARATOR = "<span class=\"menu_item_separator\"><span class=\"menu_item-img_center\"><img src=\"{0}\" class=\"separator\"/></span></span>";

        /// <summary>
        /// {0} is leading markup, {1} the name, and {2} a CSS display value such as none.
        /// </summary>
        public const string ITEM_CONTENT_PARENT = "{0}<span class=\"menu_item-name top-parent\" style=\"display: {2};\">{1}<span class=\"menu_item-arrow\"></span></span>";
    }
}
