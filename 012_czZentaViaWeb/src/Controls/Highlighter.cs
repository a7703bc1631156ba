/*
 * Control that writes an inline script adding a CSS class to rows while the mouse is over them and
 * removing it when the mouse leaves. The target is either a raw jQuery selector in jQuerySelect or
 * the controls listed in HighlighterControlsID. Listed controls are found through the parent and
 * get "ClientID>tbody>tr", or ClientID plus jQuerySubSelect. With UseGroupIDs, hovering also marks
 * the elements under the same parent that share the row's data-hgid, using GroupClassName or else
 * ClassName. FirstRowHeader skips the first matched element, and jQuery is registered on load for
 * the script's use.
 */
using System;
using System.Linq;
using System.Text;
using System.Web.UI;

namespace cz.ZentaVia.Web.Controls
{
    [ToolboxData("<{0}:Highlighter runat=\"server\"></{0}:Highlighter>")]
    public class Highlighter : System.Web.UI.Control
    {
        private String _className;
        private String _groupClassName;
        private String _highlighterControlID;
        private string _jQuerySubSelect;
        /// <summary>
        /// True by default, so the first matched row is treated as a header and not highlighted.
        /// </summary>
        private bool _firstRowHeader = true;
        private string _jQuerySelect;
        private bool _useGroupIDs;

        public String ClassName
        {
            get { return _className; }
            set { _className = value; }
        }
        
        public string GroupClassName
        {
            get { return _groupClassName; }
            set { _groupClassName = value; }
        }

        /// <summary>
        /// ID nadřazeného kontrolu (např. divu), který obsahuje konkrétní vnitřní kontrol (tabulku)
        /// </summary>
        public string HighlighterControlsID
        {
            get { return _highlighterControlID; }
            set { _highlighterControlID = value; }
        }

        public string jQuerySubSelect
        {
            get { return _jQuerySubSelect; }
            set { _jQuerySubSelect = value; }
        }

        public string jQuerySelect
        {
            get { return _jQuerySelect; }
            set { _jQuerySelect = value; }
        }


        public bool FirstRowHeader
        {
            get { return _firstRowHeader; }
            set { _firstRowHeader = value; }
        }


        public bool UseGroupIDs
        {
            get { return _useGroupIDs; }
            set { _useGroupIDs = value; }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            Javascript.JQuery.RegisterClientScript(this.Page);
        }


        private string RenderControlsJS()
        {
            StringBuilder sb = new StringBuilder();

            // IDs are separated by '|' and looked up through the parent, and unknown IDs are
            // skipped. For example, "grid1|grid2" yields up to two handler sets.
            string[] controls = this.HighlighterControlsID.Split('|');

            foreach (string ctrl in controls)
            {
                var c = this.Parent.FindControl(ctrl);
                if (c == null) continue;

               
                // The selector is later prefixed with '#', so ClientID "ctl00_grid" gives
                // $('#ctl00_grid>tbody>tr').
                string selector = c.ClientID + (string.IsNullOrEmpty(_jQuerySubSelect) ? ">tbody>tr" : " " + _jQuerySubSelect);

                if (_useGroupIDs)
                {
                    string groupcls = string.IsNullOrEmpty(_groupClassName) ? _className : _groupClassName;                                        

                    // The group lookup searches the hovered row's parent for elements with the
                    // same data-hgid and toggles the group class on all of them, the row included.
                    sb.Append(
                        "    $('#" + selector + "')" + (_firstRowHeader ? ".not(':first')" : string.Empty) + @"
      .mouseover(function() { 
	      $(this).addClass('" + _className + @"'); 
       var gid = $(this).attr('data-hgid'); 
       $(this).parent().find('[data-hgid=' + gid + ']').addClass('" + groupcls + @"'); 
    }).mouseout(function(){ 
      $(this).removeClass('" + _className + @"'); 
      var gid = $(this).attr('data-hgid'); 
      $(this).parent().find('[data-hgid=' + gid + ']').removeClass('" + groupcls + @"'); 
    }); 
");
                }
                else
                {
                    sb.Append(
                   "    $('#" + selector + "')" + (_firstRowHeader ? ".not(':first')" : string.Empty) + @"
      .mouseover(function() { 
	      $(this).addClass('" + _className + @"'); 
    }).mouseout(function(){ 
      $(this).removeClass('" + _className + @"'); 
    }); 
");
                }
               
            }

            return sb.ToString();
        }

        private string RenderjQueryJS()
        {
           // jQuerySelect is used as written, inside single quotes.
           return "    $('" + jQuerySelect + "')" + (_firstRowHeader ? ".not(':first')" : string.Empty) + @"
      .mouseover(function() { 
	      $(this).addClass('" + _className + @"'); 
    }).mouseout(function(){ 
      $(this).removeClass('" + _className + @"'); 
    }); 
";          
        }


        protected override void Render(HtmlTextWriter writer)
        {
            // The base Render writes child controls first, and the script follows right after
            // them.
            base.Render(writer);              

            Func<string> selector;
            if (!string.IsNullOrEmpty(jQuerySelect))
            {
                // jQuerySelect excludes both other targeting options; setting either alongside it
                // throws at render time.
                if (!string.IsNullOrEmpty(HighlighterControlsID)) throw new InvalidOperationException("jQuerySelect is not compatible with HighlighterControlsID set");
                if (!string.IsNullOrEmpty(jQuerySubSelect)) throw new InvalidOperationException("jQuerySelect is not compatible with jQuerySubSelect set");

                selector = this.RenderjQueryJS;
            }
            else
            {
                selector = this.RenderControlsJS;                
            }

            // The script runs on document ready and is written inline where the control sits, not
            // registered through ClientScript.
            string js = " <script> \r\n" +
                        "   $(document).ready(function() { \n" +
                        selector() +
                         "  }); \r\n" +
                        " </script>";

            writer.Write(js);
        }
    }
}
