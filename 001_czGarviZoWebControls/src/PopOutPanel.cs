/*
 * Renders a hidden, absolutely positioned div and wires a client-side event of a trigger control
 * to show it next to the trigger or at the mouse pointer. OnPreRender finds the trigger, adds the
 * show handler and optional onblur or onmouseout hide handlers to it, and registers the shared
 * script built by getClientJavaScript. That script is emitted once per page, because repeated
 * registrations with the same type and key are ignored. RenderBeginTag then writes the div's
 * hiding styles and its own mouseout handler. ePosition values reach the script as numbers, so
 * their order must match the script's switch cases 0 to 5.
 */
using System;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Security;

namespace cz.GarviZo.WebControls
{
  /// <summary>
  /// Panel capable of popping out over another controls.
  /// </summary>
  public class PopOutPanel : Panel
  {
    public enum ePosition : byte { Mouse, Top, Right, Bottom, Left, LeftLeft };
    public enum eTriggerEvent : byte { Click, MouseOver, Focus };

    /// <summary>
    /// Filled in OnPreRender from the trigger that was found, and passed to the script so it can
    /// measure the trigger's position.
    /// </summary>
    private string _triggerControlClientID;
    private string _triggerControlID;
    private eTriggerEvent _triggerEvent;
    private bool _triggerBlurHide;
    private bool _triggerMouseOutHide;
    private bool _stickyPanel;
    private ePosition _position;
    /// <summary>
    /// Written as the div's z-index; the high default keeps the panel above ordinary page content.
    /// </summary>
    private int _zIndex = 9999;
    private int _offsetX;
    private int _offsetY;


    /// <summary>
    /// ID of control which triggers this pop-out panel on its event. Control must be child to this panel.
    /// </summary>
    [System.ComponentModel.Category("Pop-out"),
    System.ComponentModel.Description("ID of control which triggers panel pop-out")]
    public string TriggerControlID
    {
      get { return _triggerControlID; }
      set { _triggerControlID = value; }
    }

    /// <summary>
    /// If 'Click' the dropie will toggle visibility.
    /// </summary>
    [System.ComponentModel.Category("Pop-out"),
    System.ComponentModel.Description("Type of event to trigger pop-out"),
    System.ComponentModel.DefaultValue(eTriggerEvent.Click)]
    public eTriggerEvent TriggerEvent
    {
      get { return _triggerEvent; }
      set { _triggerEvent = value; }
    }

    /// <summary>
    /// Getting or setting if panel should automatically hide on losing focus by trigger control (eg. when Click is triggering event and trigger control means links, this
    /// makes built-in functionality for expanding menu)
    /// </summary>
    [System.ComponentModel.Category("Pop-out"),
    System.ComponentModel.Description("Describes if panel is supposed to hide when trigerring control losts focus event"),
    System.ComponentModel.DefaultValue(false)]
    public bool HideOnTriggerLostFocus
    {
      get { return _triggerBlurHide; }
      set { _triggerBlurHide = value; }
    }

    [System.ComponentModel.Category("Pop-out"),
    System.ComponentModel.Description("Describes if panel is supposed to hide when trigerring control mouseout event"),
    System.ComponentModel.DefaultValue(false)]
    public bool HideOnTriggerMouseOut
    {
      get { return _triggerMouseOutHide; }
      set { _triggerMouseOutHide = value; }
    }

    /// <summary>
    /// Panel remains visible after mouseout of panel incl. its child controls
    /// </summary>
    [System.ComponentModel.Category("Pop-out"),
    System.ComponentModel.Description("Panel remains visible after mouse left its area"),
    System.ComponentModel.DefaultValue(false)]
    public bool Sticky
    {
      get { return _stickyPanel; }
      set { _stickyPanel = value; }
    }

    /// <summary>
    /// Position of panel.
    /// </summary>
    [System.ComponentModel.Category("Pop-out"),
    System.ComponentModel.Description("Position of panel relatively to trigger control"),
    System.ComponentModel.DefaultValue(ePosition.Mouse)]
    public ePosition Position
    {
      get { return _position; }
      set { _position = value; }
    }

    [System.ComponentModel.Category("Appearance"),
    System.ComponentModel.Description("Z-index of div"),
    System.ComponentModel.DefaultValue(9999)]
    public int ZIndex
    {
      get { return _zIndex; }
      set { _zIndex = value; }
    }

    /// <summary>
    /// x offset used when drawing drop panel
    /// </summary>
    [System.ComponentModel.Category("Pop-out"),
    System.ComponentModel.Description("Absolute x-offset of top-left panel's corner"),
    System.ComponentModel.DefaultValue(0)]
    public int OffsetX
    {
      get { return _offsetX; }
      set { _offsetX = value; }
    }

    /// <summary>
    /// y offset used when drawing drop panel
    /// </summary>
    [System.ComponentModel.Category("Pop-out"),
    System.ComponentModel.Description("Absolute y-offset of top-left panel's corner"),
    System.ComponentModel.DefaultValue(0)]
    public int OffsetY
    {
      get { return _offsetY; }
      set { _offsetY = value; }
    }

    /// <summary>
    /// Device independent javascript to show and hide pop out window.
    /// </summary>
    /// <returns>javascript delimited by EOLs. doesn't include script tag</returns>
    protected string getClientJavaScript()
    {
      StringBuilder code = new StringBuilder();
      // The arguments mirror the call built in OnPreRender: element ids, 1 to allow toggling, the
      // position number and pixel offsets. A div whose display is 'block' or has no inline value
      // counts as shown; RenderBeginTag writes display:none, so the first call shows the panel.
      code.Append(" function IM_PopOutShow(e, id, toggleEnabled, position, trgId, ox, oy) ");
      code.Append(" { ");
      code.Append("   var div = document.getElementById(id); ");
      code.Append("   if(div.style.display == 'block' || div.style.display == '') ");
      code.Append("   { ");
      code.Append("     if(toggleEnabled == 1) { div.style.display = 'none'; } ");
      code.Append("     return; ");
      code.Append("   } ");
      // The display is set to block before positioning because a hidden div has an offsetWidth and
      // offsetHeight of 0, and the Top and Left cases subtract these sizes.
      code.Append("   div.style.display = 'block'; ");
      code.Append("   var trg, loc; ");
      // Mouse placement (0) needs no trigger lookup; every other case measures the trigger's page
      // location and size.
      code.Append("   if(position != 0) ");
      code.Append("   { ");
      code.Append("     trg = document.getElementById(trgId); ");
      code.Append("     loc = IM_GetObjectLocation(trg); ");
      code.Append("   } ");
      code.Append("   var x, y; ");
      code.Append("   switch(position) ");
      code.Append("   { ");
      code.Append("   	case 0: x = e.clientX;  y = e.clientY; break; ");
      code.Append("   	case 1: x = loc.x; y = loc.y - div.offsetHeight; break; /* top */ ");
      // Example for Right: the trigger is at page location (100, 50) and 80px wide, and OffsetX is
      // 5. Then left = 100 + 80 + 5 = 185px and top = 50px.
      code.Append("   	case 2: x = loc.x + trg.offsetWidth; y = loc.y; break; /* right */ ");
      code.Append("   	case 3: x = loc.x; y = loc.y + trg.offsetHeight; break; /* bottom */ ");
      code.Append("   	case 4: x = loc.x - div.offsetWidth; y = loc.y; break; /* left */ ");
      code.Append("   	case 5: x = loc.x; y = loc.y; break; /* left-left */ ");
      code.Append("   } ");
      code.Append("   div.style.top = (y + oy) + 'px'; /* FIREFOX RULEZ!!! -> px appendix */ ");
      code.Append("   div.style.left = (x + ox) + 'px'; ");
      code.Append(" } ");
      code.Append(" function IM_GetObjectLocation(el) ");
      code.Append(" { ");
      code.Append("   var x = 0, y = 0; ");
      // Adds up offsetLeft and offsetTop along the offsetParent chain, stopping at BODY, to get
      // the element's position on the page. Missing offsets count as 0.
      code.Append("   while(el) { x += el.offsetLeft || 0; y += el.offsetTop || 0; if(el.tagName == 'BODY') break; el = el.offsetParent; } ");
      code.Append("   return {x:x,y:y}; ");
      code.Append(" }		 ");
      code.Append(" function IM_IsMouseInsideElement(el, e) ");
      code.Append(" { ");
      // Returns true when the pointer lies within 1px of the box's top or left edge, measured from
      // offsetLeft and offsetTop, or at or past its width or height. A pointer well inside the box
      // gives false.
      code.Append(" 	 var ox = e.clientX - el.offsetLeft; ");
      code.Append(" 	 var oy = e.clientY - el.offsetTop; ");
      code.Append(" 	 if(ox <= 1 || oy <= 1 || ox >= el.offsetWidth || oy >= el.offsetHeight) return true; else return false; ");
      code.Append(" } ");
      code.Append(" function IM_PopOutHide(e, div) ");
      code.Append(" {	 ");
      code.Append("   if(typeof(div) != 'object') div = document.getElementById(div); ");
      // With an event, as from the panel's own mouseout, the panel hides only when that edge test
      // is true, so moving onto child elements keeps it open. With null or 'nothing', as from the
      // trigger's handlers, it hides at once.
      code.Append(" 	if(e != 'nothing' && e != null) ");
      code.Append(" 	{ ");
      code.Append(" 		if(IM_IsMouseInsideElement(div, e)) div.style.display = 'none'; ");
      code.Append(" 	} ");
      code.Append("   else div.style.display = 'none'; ");
      code.Append(" } ");
      return code.ToString();
    }

    protected override void OnPreRender(EventArgs e)
    {
      // The base runs first. A hidden or disabled panel gets no handlers and no script, and its
      // trigger is never looked up.
      base.OnPreRender(e);
      // if pop-out is disabled, do nothing
      if (!Visible || !Enabled) return;

      // bind attributes
      WebControl trg = Parent.FindControl(_triggerControlID) as WebControl;
      // The trigger is sought through Parent first and then through the Page. If nothing is found,
      // or the control found isn't a WebControl, an ApplicationException is thrown during
      // prerender.
      if (trg == null && Parent != Page) trg = Page.FindControl(_triggerControlID) as WebControl;
      if (trg == null)
        throw new ApplicationException("Unable to find web control: " + _triggerControlID);
      _triggerControlClientID = trg.ClientID;

      // For example, panel "pnl" at Bottom with click trigger "btn" and zero offsets gets
      // onclick="IM_PopOutShow(event, 'pnl', 1, 3, 'btn', 0, 0);" on the trigger.
      bool doToggle = false;
      string eventName;
      switch (_triggerEvent)
      {
        // Only Click turns toggling on, so a second click hides the panel; Focus and MouseOver
        // only show it.
        case eTriggerEvent.Click: eventName = "onclick"; doToggle = true; break;
        case eTriggerEvent.Focus: eventName = "onfocus"; break;
        case eTriggerEvent.MouseOver: eventName = "onmouseover"; break;
        default: throw new NotImplementedException("Event not implemented: " + _triggerEvent.ToString());
      }

      // provide needed javascripts
      trg.Attributes.Add(eventName, string.Format(
        "IM_PopOutShow(event, '{0}', {1}, {2}, '{3}', {4}, {5});",
        ClientID, doToggle ? 1 : 0, (byte)_position, _triggerControlClientID, _offsetX, _offsetY));

      // These hide handlers pass null as the event, so the panel closes unconditionally when the
      // trigger loses focus or the pointer leaves it.
      if (_triggerBlurHide)
        trg.Attributes.Add("onblur", string.Format("IM_PopOutHide(null, '{0}');", ClientID));
      if (_triggerMouseOutHide)
        trg.Attributes.Add("onmouseout", string.Format("IM_PopOutHide(null, '{0}');", ClientID));

      // register pop out javascript if required
      if (!Page.ClientScript.IsClientScriptBlockRegistered("htPopOutPanelScript"))
        Page.ClientScript.RegisterClientScriptBlock(typeof(ClientScriptNS), "htPopOutPanelScript", getClientJavaScript(), true);

    }

    public override void RenderBeginTag(HtmlTextWriter writer)
    {
      // The div starts hidden and absolutely positioned so the script can place it by page
      // coordinates. These styles are queued before base.RenderBeginTag so they land on the
      // panel's own tag.
      writer.AddStyleAttribute("display", "none");
      writer.AddStyleAttribute("position", "absolute");
      writer.AddStyleAttribute("z-index", _zIndex.ToString());
      // A non-sticky panel closes on its own mouseout and passes the event, so the edge test in
      // IM_PopOutHide decides whether it closes.
      if (!_stickyPanel)
        writer.AddAttribute("onmouseout", "IM_PopOutHide(event, this);");

      base.RenderBeginTag(writer);
    }

  }
}
