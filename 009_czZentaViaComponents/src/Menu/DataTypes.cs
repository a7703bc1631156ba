/*
 * Declares the hooks that resolve a menu item's URL, text, state and dynamically generated
 * children, plus the HTML templates and startup script for a superfish menu.
 */
using System.Collections.Generic;
using Res = System.Web.HttpContext;

namespace cz.ZentaVia.Components.Menu { 
public static class JsConstants {
    /// <summary>
    /// Doubled braces come out as literal braces after string.Format; {0} is the menu element id,
    /// {2} and {3} the animation object bodies, and {4} and {5} are quoted as strings.
    /// </summary>
    public const string STARTUP_SCRIPT_FORMAT = "\t<script type=\"text/javascript\"> \t\t$(document).ready(function () {{ \t\t\t$('#{0}').superfish({{ \t\t\t\tdelay: {1}, \t\t\t\tanimation: {{ {2} }},   \t\t\t\tanimationOut: {{ {3} }},   \t\t\t\tspeed: '{4}',            \t\t\t\tspeedOut: '{5}' \t\t\t}}); \t\t}}); \t</script> "; 
} // JsConstants 

internal static class HtmlConstants { 

	/// <summary>
	/// {1} becomes the ul id, which must equal {0} of STARTUP_SCRIPT_FORMAT for the script to find
	/// the menu.
	/// </summary>
	public const string MENU_START_FORMAT		= "<ul class=\"sf-menu {0}\" id=\"{1}\">"; 	public const string MENU_END				= "</ul>"; 	public const string MENU_VERTICAL_CLASS		= "sf-vertical"; 
	public const string SUBMENU_LEVEL1_START	= "<ul>"; 	public const string SUBMENU_START			= "<ul>"; 	public const string SUBMENU_END				= "</ul>"; 
	public const string ITEM_START_FORMAT		= "<li {0}>"; 	public const string ITEM_END				= "</li>";
	/// <summary>
	/// {0} holds the anchor's attributes, {1} icon markup such as a filled IMG_WRAP_FORMAT, {2} the
	/// label.
	/// </summary>
	public const string ITEM_CONTENT			= "<a {0}><div class=\"item-content\">{1}<span>{2}</span></div></a>";   	 
	public const string IMG_WRAP_FORMAT			= "<div class=\"icon\">{0}</div>";
	public const string IMG_FORMAT				= "<img src=\"{0}\" alt=\"menu icon\" />"; 
} // HtmlConstants 

public interface IUrlResolver {       string Resolve(string href); } 

public interface ITextResolver {      string Resolve(string code); } 

public interface IItemStateResolver { ItemStateResult Resolve(MenuItem item ); } 

public interface IDynamicItemResolver { IEnumerable<MenuItem> getItems(MenuItem parent); } 

	/// <summary>
	/// Numbering starts at 1, so default(eItemState), which is 0, matches no named member.
	/// </summary>
	public enum eItemState
	{
		Visible = 1,
		Cloaked,
		Hidden
	}; 
} // ns cz.ZentaVia.Components.Menu 
