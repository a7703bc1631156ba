/*
 * Base text box for the form controls. In print mode, when the page is an IPrintablePage with
 * IsPrint set, it renders its text as a span. For multi-line boxes with a MaxLength it registers
 * and wires a client script that enforces the limit. Subclasses clear _emitClientSideScript before
 * calling OnPreRender to suppress that script.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace cz.GarviZo.WebControls
{
  public class TextBox : System.Web.UI.WebControls.TextBox
  {
    protected bool _isPrint;
    protected bool _emitClientSideScript = true;

    protected override void OnPreRender(EventArgs e)
    {
      if (Page is IPrintablePage) _isPrint = ((IPrintablePage)Page).IsPrint;
      else _isPrint = false;

      // The block is registered under "htTextAreaMaxLen", so it is added once however many boxes
      // need it.
      if (_emitClientSideScript && (!_isPrint) && TextMode == TextBoxMode.MultiLine && MaxLength > 0 &&
        !Page.ClientScript.IsClientScriptBlockRegistered("htTextAreaMaxLen"))
      {
        // The script counts each newline twice and truncates text that is too long. With max 5,
        // "ab\ncd" counts 6, so it is cut to "ab\nc" and false is returned. The text already
        // contains its script tags, so the registration call adds none.
        string script =
          @"<script language=""javascript"">
<!-- 
 function htTextAreaMaxLen(obj, max) { 
   var text = obj.value.trim(); 
   if(text == null || text == '') return true; 
   var enters = (text.match(/\n/g) || []).length; 
   if ((text.length + enters) <= max) return true; 
    text = text.substring(0, max).trim(); 
   enters = (text.match(/\n/g) || []).length; 
   var total = text.length + enters; 
   if (total <= max) { obj.value = text; return true; } 
   obj.value = text.substring(0, text.length - (total - max)); 
   return false; 
    }
--> 
</script> ";
        Page.ClientScript.RegisterClientScriptBlock(typeof(ClientScriptNS), "htTextAreaMaxLen", script);
      }

      base.OnPreRender(e);
    }

    protected override void AddAttributesToRender(HtmlTextWriter writer)
    {
      if (this._emitClientSideScript && !_isPrint)
      {
        // Max Length script on key
        if (this.TextMode.Equals(TextBoxMode.MultiLine) && this.MaxLength > 0)
        {
          string pres = Convert.ToString(this.Attributes["onkeypress"]);
          // The script calls are appended to any existing handlers. onkeypress returns the
          // script's result, so a keystroke is blocked once the limit is reached, while blur and
          // input only trim the text.
          this.Attributes["onkeypress"] = pres + string.Format(" return htTextAreaMaxLen(this, {0}); ", this.MaxLength);

          pres = Convert.ToString(this.Attributes["onblur"]);
          this.Attributes["onblur"] = pres + string.Format(" htTextAreaMaxLen(this, {0}); ", this.MaxLength);

          pres = Convert.ToString(this.Attributes["oninput"]);
          this.Attributes["oninput"] = pres + string.Format(" htTextAreaMaxLen(this, {0}); ", this.MaxLength);

        }
      }
      base.AddAttributesToRender(writer);
    }


    protected override void Render(HtmlTextWriter writer)
    {
      if (_isPrint)
      {
        // In print mode the class is attribute-encoded, and the text is HTML-encoded with each
        // CRLF turned into a line break.
        writer.Write(string.Format("<span class=\"{0}\">{1}</span>", HttpUtility.HtmlAttributeEncode(CssClass), HttpUtility.HtmlEncode(Text).Replace("\r\n","<br />")));
        return;
      }
      base.Render(writer);
    }


  }
}
