/*
 * Turns client-side postbacks into a PostBack command event. getPostBackJS builds the script call
 * with "command|param" as its argument, and RaisePostBackEvent splits that argument at its last
 * '|' before raising the event with the two parts.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using cz.belletix.util;


namespace cz.GarviZo.WebControls
{
  public class PostBackContainer : Control, IPostBackEventHandler
  {
    public event CommandEventHandler PostBack;
    private string _validationGroup;

    public string ValidationGroup
    {
      get { return _validationGroup; }
      set { _validationGroup = value; }
    }

    private void OnPostBack(string command, string argument)
    {
      if (PostBack != null) PostBack(this, new CommandEventArgs(command, argument));
    }


    protected override void OnPreRender(EventArgs e)
    {
      // Asking for a postback reference, even one that is thrown away, makes the page emit its
      // postback script. This lets script from getPostBackJS run when no other control needed that
      // script.
      base.OnPreRender(e);

      // hack - render scripts _frmq etc
      Page.ClientScript.GetPostBackEventReference(this, "");
    }

    public string getPostBackJS(string command, object param, bool includeJavascriptPrefix)
    {
      // create argument
      string arg;
      // A null param sends the command alone; otherwise command "del" with param 7 becomes
      // "del|7".
      if (param == null) arg = command;
      else arg = string.Format("{0}|{1}", command, param);

      // print js
      PostBackOptions opts = new PostBackOptions(this, arg, null, false, includeJavascriptPrefix, false, true,
        _validationGroup != null, _validationGroup);
      // Validation runs only when a ValidationGroup is set; includeJavascriptPrefix decides
      // whether the result starts with "javascript:".
      return (Page.ClientScript.GetPostBackEventReference(opts));
    }


    public string getPostBackJSVariable(string command, string variable, bool includeJavascriptPrefix)
    {
      // The "%" placeholder and its closing quote are replaced with a quote and a concatenation,
      // so ...'del|%' becomes ...'del|' + id and the client variable is appended at run time.
      // Double quotes are handled when no single-quoted placeholder is found.
      string js = getPostBackJS(command, "%", includeJavascriptPrefix);
      if (js.IndexOf("%'") > 0) return js.Replace("%'", "' + " + variable);
      else return js.Replace("%\"", "\" + " + variable);
    }

    #region IPostBackEventHandler Members

    public void RaisePostBackEvent(string eventArgument)
    {
      // The argument is split at the last '|'. "del|7" gives ("del", "7"), "a|b|c" gives ("a|b",
      // "c") and "del|" gives ("del", ""). No '|', or one only at position 0, passes the whole
      // string as the command.
      int end = eventArgument.LastIndexOf('|');
      if (end <= 0) OnPostBack(eventArgument, string.Empty);
      else if (end == eventArgument.Length - 1) OnPostBack(eventArgument.TrimEnd(new char[] { '|' }), string.Empty);
      else OnPostBack(eventArgument.Substring(0, end), eventArgument.Substring(end + 1));
    }

    #endregion

    protected override void Render(HtmlTextWriter writer)
    {
      // In the designer only a labelled box with the control's ID is drawn.
      if (DesignMode)
      {
        writer.Write("<table><tr><td style=\"font-family:arial; font-size: 12px;background-color:#DBDDE9; padding: 3px; border: solid 1px #9EA6CC; border-left-color: #C7CBE1; border-top-color:#C7CBE1 ;\"><b>PostBackContainer</b> - {0}</td></tr></table>", ID);
        return;
      }
      base.Render(writer);
    }

  }
}
