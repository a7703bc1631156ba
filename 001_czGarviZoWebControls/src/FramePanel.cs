/*
 * Wraps the panel's child content in a framed table and can add client-side collapse/expand and
 * print-to-new-window controls. Its settings are held in view state. OnLoad registers the panel
 * for post data, so LoadPostData reads the hidden collapsed field on every postback. OnPreRender
 * registers the shared script functions, and Render captures the child markup as a string and
 * passes it to one of the two frame renderers. The script and the markup must agree on element ids
 * built from ClientID plus "_hiddenCollapsed", "_contents" and "_minmax". When an Expanded handler
 * is attached, the expand icon also posts back with the argument "Expand", which
 * RaisePostBackEvent turns into that event.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Collections.Specialized;
using System.IO;
using System.Resources;

using cz.belletix.util;

namespace cz.GarviZo.WebControls
{
	[ParseChildren(false),
	 PersistChildren(true),
	 ToolboxData("<{0}:FramePanel runat=\"server\"></{0}:FramePanel>"),
	 Designer(typeof(FramePanelDesigner))]
	public class FramePanel : Panel, IPostBackDataHandler, IPostBackEventHandler, ILocalizable
	{
		#region -- EVENTS --

		/// <summary>
		/// Raised only from RaisePostBackEvent with the argument "Expand". Attaching any handler
		/// also changes the rendered script, because getExpandJS then appends a postback call.
		/// </summary>
		public event EventHandler Expanded;
		public void OnExpanded(EventArgs args)
		{
			if (Expanded != null) Expanded(this, args);
		}

		#endregion

		#region -- PROPERTIES --

		/// <summary>
		/// Chooses the renderer in Render. WindowsOrTablike gives a header row over a body row, and
		/// the two CustomCorners values give a three-by-three grid without or with a caption in the
		/// top row.
		/// </summary>
		public enum eFrameType
		{
			WindowsOrTablike,
			CustomCorners,
			CustomCornersWCaption,
		}
		public eFrameType FrameType
		{
			get
			{
				object o = this.ViewState["frameType"];
				if (o == null) { return eFrameType.WindowsOrTablike; }
				return (eFrameType)o;
			}
			set { this.ViewState["frameType"] = value; }
		}
		public string Caption
		{
			get
			{
				return Convert.ToString(this.ViewState["caption"]);
			}
			set { this.ViewState["caption"] = value; }
		}
		/// <summary>
		/// Markup placed between the print and expand icons, but only in the captioned
		/// custom-corner frame. The tabbed frame uses "&amp;nbsp;" instead.
		/// </summary>
		public string ControlSpacer
		{
			get
			{
				return Convert.ToString(this.ViewState["controlspacer"]);
			}
			set { this.ViewState["controlspacer"] = value; }
		}
		/// <summary>
		/// Turns on the hidden state field, the toggle script and the expand icon. Collapsed only
		/// hides the content while this is true.
		/// </summary>
		public bool Expandable
		{
			get { 
				object o = this.ViewState["expandable"];
				if(o == null) { return false; }
				return (bool)o;
			}
			set { this.ViewState["expandable"] = value; }
		}
		/// <summary>
		/// Server-side copy of the collapsed state. LoadPostData overwrites it from the hidden
		/// field, and it decides the initial display and which icon is shown.
		/// </summary>
		public bool Collapsed
		{
			get
			{
				object o = this.ViewState["collapsed"];
				return (o == null) ? false : (bool)o;
			}
			set { this.ViewState["collapsed"] = value; }
		}
		public VerticalAlign VerticalAlign
		{
			get
			{
				object o = this.ViewState["ContentVAlign"];
				return (o == null) ? VerticalAlign.NotSet : (VerticalAlign)o;
			}
			set { this.ViewState["ContentVAlign"] = value; }
		}
		public bool Printable
		{
			get
			{
				object o = this.ViewState["printable"];
				if(o == null) { return false; }
				return (bool)o;
			}
			set { this.ViewState["printable"] = value; }
		}
		/// <summary>
		/// Non-empty markup here replaces the default print image, but only in the tabbed frame.
		/// The custom-corner frame always renders the image.
		/// </summary>
		public string PrintHTML
		{
			get
			{
				return (string)this.ViewState["printhtml"];
			}
			set { this.ViewState["printhtml"] = value; }
		}
		public bool Scrollable
		{
			get
			{
				object o = this.ViewState["scrollable"];
				if (o == null) { return false; }
				return (bool)o;
			}
			set { this.ViewState["scrollable"] = value; }
		}
		/// <summary>
		/// Unit.Empty means no width style is written. Together with ContentHeight and Scrollable,
		/// it gives the content div fixed dimensions with scrollbars.
		/// </summary>
		public Unit ContentWidth
		{
			get
			{
				object o = this.ViewState["contentWidth"];
				return (o == null) ? Unit.Empty : (Unit)o;
			}
			set { this.ViewState["contentWidth"] = value; }
		}
		public Unit ContentHeight
		{
			get
			{
				object o = this.ViewState["contentHeight"];
				return (o == null) ? Unit.Empty : (Unit)o; 
			}
			set { this.ViewState["contentHeight"] = value; }
		}

		#endregion

		#region -- Constructor(s) / Destructor --

		/// <summary>
		/// These values are set before view-state tracking starts, so they act as defaults and are
		/// not themselves saved to view state.
		/// </summary>
		public FramePanel() : base()
		{
			this.FrameType = eFrameType.WindowsOrTablike;
			this.Caption = "FramePanel";
		}

		#endregion

		#region -- Methods --

		/// <summary>
		/// The registered functions take the panel id as a parameter, so one copy serves every
		/// panel on the page. Each block is added only when a panel needs that feature.
		/// </summary>
		private void WriteJavaScript()
		{
			if (Expandable)
			{
				if(!Page.ClientScript.IsClientScriptBlockRegistered("htFramePanelScriptExpand"))
				{
					string scriptContent = "\n";
					scriptContent += " <script language=\"javascript\"> \n";
					scriptContent += " <!-- \n";
					// Flips three things: the content div's display, the hidden field's value, and
					// the icon image. The hidden value is what LoadPostData reads on the next
					// postback.
					scriptContent += " function htFramePanelCloseExpand(mid) \n { \n";
					scriptContent += "   var myVal = document.getElementById(mid + '_hiddenCollapsed').value; \n";
					scriptContent += "   if(myVal.toLowerCase() == 'true') \n   { \n";
					scriptContent += "     document.getElementById(mid + '_contents').style.display = 'block'; \n";
					scriptContent += "     document.getElementById(mid + '_hiddenCollapsed').value = 'false'; \n";
					scriptContent += "     document.getElementById(mid + '_minmax').src = 'images/pnlClose.gif'; \n";
					scriptContent += "   } \n";
					scriptContent += "   else \n   { \n";
					scriptContent += "     document.getElementById(mid + '_contents').style.display = 'none'; \n";
					scriptContent += "     document.getElementById(mid + '_hiddenCollapsed').value = 'true'; \n";
					scriptContent += "     document.getElementById(mid + '_minmax').src = 'images/pnlExpand.gif'; \n";
					scriptContent += "   } \n";
					scriptContent += " } \n";
					scriptContent += " --> \n";
					scriptContent += " </script> \n";
					Page.ClientScript.RegisterClientScriptBlock (typeof(ClientScriptNS), "htFramePanelScriptExpand", scriptContent);
				}
			}
			if (Printable)
			{
				if(!Page.ClientScript.IsClientScriptBlockRegistered("htFramePanelScriptPrint"))
				{
					string scriptContentP = "";
					scriptContentP += " <script language=\"javascript\"> \n";
					scriptContentP += " <!-- \n";
					// Opens a window named after the given id and copies every page stylesheet
					// into it, inline sheets as style and linked sheets as link. It then writes
					// the element's innerHTML and the caption as the window title.
					scriptContentP += " function htFramePanelPrint(mid, cap) \n { \n";
					scriptContentP += "   myDiv = document.getElementById(mid); \n";
					scriptContentP += "   newWnd = window.open('', mid + '_newwnd', ''); \n";
					scriptContentP += "   newWnd.document.write('<html><head><title>' + cap + '</title>'); \n";
					scriptContentP += "\t\tfor(i = 0; i < document.styleSheets.length; i++) \n\t\t{ \n";
					scriptContentP += "\t\t  ref = document.styleSheets[i].href; \n";
					scriptContentP += "\t\t\tif(ref == '') { newWnd.document.write('<style>' + document.styleSheets[i].cssText + '</style>'); } \n";
					scriptContentP += "\t\t\telse { newWnd.document.write('<link href=\"' + ref + '\" rel=\"stylesheet\">'); } \n";
					scriptContentP += "\t\t} \n";
					scriptContentP += "   newWnd.document.write('</head><body>'); \n";
					scriptContentP += "   newWnd.document.write(myDiv.innerHTML); \n";
					scriptContentP += "   newWnd.document.write('</body></html>'); \n";
					scriptContentP += "   newWnd.focus(); \n";
					scriptContentP += " } \n";
					scriptContentP += " --> \n";
					scriptContentP += " </script> \n";
					Page.ClientScript.RegisterClientScriptBlock (typeof(ClientScriptNS), "htFramePanelScriptPrint", scriptContentP);
				}
			}
		}

		/// <summary>
		/// For example, ClientID "ctl00_pnl" gives "htFramePanelCloseExpand('ctl00_pnl');" followed
		/// by the postback call when a handler exists. The toggle runs first, so the hidden field
		/// already holds the new state when the form posts.
		/// </summary>
		private string getExpandJS()
		{
			string jsexpand = string.Format("htFramePanelCloseExpand('{0}');", this.ClientID);
			if (Expanded != null) { jsexpand += Page.ClientScript.GetPostBackEventReference(this, "Expand"); }

			return jsexpand;
		}
		/// <summary>
		/// Passes the "_contents" div, so only the body is printed and the frame, caption and icons
		/// are left out.
		/// </summary>
		private string getPrintJS()
		{
			return string.Format("htFramePanelPrint('{0}_contents','{1}');", this.ClientID, Caption);
		}

		/// <summary>
		/// Builds a two-row table whose id is the panel's ClientID. The header row holds a caption
		/// cell and a right-aligned controls cell, and the body row spans both columns.
		/// </summary>
		private void RenderTabbedWindow(string windowContent, HtmlTextWriter writer)
		{
			Table wintable = new Table();
			wintable.ID = this.ClientID;
			wintable.CellPadding = 0;
			wintable.CellSpacing = 0;
			wintable.Style.Add("border-collapse","collapse");
			wintable.CssClass = this.CssClass;
			wintable.Width = this.Width;
			wintable.Height = this.Height;


			TableRow row = new TableRow();
			
			row.CssClass = "header";
			TableCell cell = new TableCell();
			Table tableHeaderContent = new Table();
			tableHeaderContent.CellPadding = 0;
			tableHeaderContent.CellSpacing = 0;
			tableHeaderContent.CssClass = "content";
			TableRow rowInner1 = new TableRow();
			

			TableCell cellInner1 = new TableCell();
			// Suppresses text selection, so double-clicking the caption to toggle does not
			// highlight it.
			cellInner1.Attributes.Add("onselectstart","return false;");
			if (Expandable)
			{
				cellInner1.Attributes.Add("ondblclick", getExpandJS());
				cellInner1.Style.Add("cursor","pointer");
			}
			cellInner1.Text =  Caption;

			rowInner1.Cells.Add(cellInner1);
			tableHeaderContent.Rows.Add(rowInner1);
			cell.Controls.Add(tableHeaderContent);
			row.Cells.Add(cell);

			cell = new TableCell();
			cell.HorizontalAlign = HorizontalAlign.Right;
			cell.CssClass = "controls";
			if (Printable)
			{
				if (!string.IsNullOrEmpty(PrintHTML))
				{
					cell.Controls.Add(new LiteralControl(PrintHTML));
				}
				else
				{
					HtmlImage imgPrint = new HtmlImage();
					imgPrint.Src = "images/pnlPrint.gif";
					imgPrint.Style.Add("cursor","pointer");
					imgPrint.Attributes.Add("onClick", getPrintJS());
					cell.Controls.Add(imgPrint);
				}
				// The spacer goes in only when both the print and expand controls are shown.
				if (Expandable) 
				{
					cell.Controls.Add(new LiteralControl("&nbsp;"));
				}
			}
			if (Expandable) 
			{
				HtmlImage minmax = new HtmlImage();
				// The toggle script finds the icon by this id to swap its image.
				minmax.ID = this.ClientID + "_minmax";
				minmax.Src = Collapsed ? "images/pnlExpand.gif" : "images/pnlClose.gif";
				minmax.Attributes.Add("onClick", getExpandJS());
				minmax.Style.Add("cursor","pointer");
				cell.Controls.Add(minmax);
			}
			row.Cells.Add(cell);
			wintable.Rows.Add(row);

			rowInner1 = new TableRow();
			cellInner1 = new TableCell();
			cellInner1.ColumnSpan = 2;
			cellInner1.CssClass = "body";
			HtmlGenericControl tableContent = new HtmlGenericControl("div");
			tableContent.ID = this.ClientID + "_contents";
			// Content is hidden only for expandable panels, because a collapsed panel without the
			// toggle would have no way to reopen.
			if (Collapsed && Expandable)
			{
				tableContent.Style.Add("display","none");
			}
			else
			{
				tableContent.Style.Add("display","block");
			}
			if (Scrollable)
			{
				tableContent.Style.Add("overflow","auto");
			}
			if (!ContentHeight.IsEmpty)
			{
				tableContent.Style.Add("height", ContentHeight.ToString());
			}
			if (!ContentWidth.IsEmpty)
			{
				tableContent.Style.Add("width", ContentWidth.ToString());
			}
			// An empty body is given a non-breaking space so the body cell still renders.
			if (windowContent.Length <= 0) { windowContent = "&nbsp;"; }
			tableContent.Controls.Add(new LiteralControl(windowContent));
			cellInner1.Controls.Add(tableContent);
			rowInner1.Cells.Add(cellInner1);
			wintable.Rows.Add(rowInner1);

			wintable.RenderControl(writer);
		}
		/// <summary>
		/// Builds a three-by-three table. The top row holds two corner cells around the caption or
		/// top edge, the middle row holds the left edge, content and right edge, and the footer row
		/// holds corners and a bottom edge. The CSS classes carry the visuals. hasCaption switches
		/// the top row to header cells with the caption and controls.
		/// </summary>
		private void RenderCustomCorners(string windowContent, bool hasCaption, HtmlTextWriter writer)
		{
			Table wintable = new Table();
			wintable.Style.Add("border-collapse","collapse");
			wintable.CssClass = this.CssClass;
			wintable.ID = this.ClientID;
			wintable.Attributes.Add("width", this.Width.ToString());
			wintable.Attributes.Add("height", this.Height.ToString());
			wintable.CellPadding = 0;
			wintable.CellSpacing = 0;
			TableRow row = new TableRow();

			TableCell cell = null;
			if (hasCaption)
			{
				cell = new TableHeaderCell();
				cell.CssClass = "tleft empty";
				cell.Text = "<div></div>";
				row.Controls.Add(cell);
				cell = new TableHeaderCell();
				if (Expandable || Printable)
				{
					// The caption floats left with the controls div after it. An empty caption
					// becomes "&nbsp;".
					cell.Text = string.Format("<div style=\"float: left\">{0}</div>", ( Caption.Length <= 0 ) ? "&nbsp;" : Caption);
					cell.Text += "<div class=\"controls\">";
					if (Printable)
					{
						cell.Text += "<img src=\"images/pnlPrint.gif\" border=\"0\" style=\"cursor: pointer;\" onclick=\"" + getPrintJS() + "\">";
						if (Expandable) { cell.Text += ControlSpacer; }
					}
					if (Expandable)
					{
						// Collapsed true gives "images/pnlExpand.gif", false gives
						// "images/pnlClose.gif". These are the same two names the toggle script
						// switches between.
						cell.Text += string.Format("<img id=\"{0}_minmax\" src=\"images/pnl{1}.gif\" " +
													"border=\"0\" style=\"cursor: pointer;\" onclick=\"{2}\">",
													this.ClientID, (Collapsed ? "Expand" : "Close"), getExpandJS());
					}
					cell.Text += "</div>";
				}
				else
				{
					cell.Text = Caption.Length <= 0 ? "&nbsp;" : Caption;
				}
				// The extra "empty" class marks a top cell that has no caption text.
				cell.CssClass = Caption.Length <= 0 ? "top empty" : "top";
				row.Controls.Add(cell);
				cell = new TableHeaderCell();
				cell.CssClass = "tright empty";
				cell.Text = "<div></div>";
				row.Controls.Add(cell);
			}
			else
			{
				cell = new TableCell();
				cell.CssClass = "tleft empty";
				cell.Text = "<div></div>";
				row.Cells.Add(cell);
				cell = new TableCell();
				cell.CssClass = "top empty";
				cell.Text = "&nbsp;";
				row.Cells.Add(cell);
				cell = new TableCell();
				cell.CssClass = "tright empty";
				cell.Text = "<div></div>";
				row.Cells.Add(cell);
			}
			wintable.Rows.Add(row);
			row = new TableRow();
			cell = new TableCell();
			cell.CssClass = "bleft";
			row.Cells.Add(cell);
			cell = new TableCell();
			cell.CssClass = "bcontent";
			HtmlGenericControl tableContent = new HtmlGenericControl("div");
			tableContent.ID = this.ClientID + "_contents";
			if (Collapsed && Expandable)
			{
				tableContent.Style.Add("display","none");
			}
			else
			{
				tableContent.Style.Add("display","block");
			}
			if (Scrollable)
			{
				tableContent.Style.Add("overflow","auto");
			}
			if (!ContentHeight.IsEmpty)
			{
				tableContent.Style.Add("height", ContentHeight.ToString());
			}
			if (!ContentWidth.IsEmpty)
			{
				tableContent.Style.Add("width", ContentWidth.ToString());
			}
			tableContent.Controls.Add(new LiteralControl(windowContent));
			cell.Controls.Add(tableContent);
			row.Cells.Add(cell);
			cell = new TableCell();
			cell.CssClass = "bright";
			row.Cells.Add(cell);
			wintable.Rows.Add(row);
			row = new TableRow();
			cell = new TableCell();
			cell.CssClass = "fleft";
			row.Cells.Add(cell);
			cell = new TableCell();
			cell.CssClass = "footer";
			row.Cells.Add(cell);
			cell = new TableCell();
			cell.CssClass = "fright";
			row.Cells.Add(cell);
			wintable.Rows.Add(row);
			wintable.RenderControl(writer);
		}

		#endregion

		#region -- Overrides --

		/// <summary>
		/// Registering is needed because no form field is named exactly UniqueID; the hidden field
		/// adds a suffix. Without this, LoadPostData would never be called.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			Page.RegisterRequiresPostBack (this);
		}

		/// <summary>
		/// The script blocks must be registered before rendering, when the page writes them out.
		/// </summary>
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender (e);
			this.WriteJavaScript();
		}

		/// <summary>
		/// Child content is rendered to a string first, then the hidden field is written, then the
		/// chosen frame, which embeds that string.
		/// </summary>
		protected override void Render(HtmlTextWriter writer)
		{
			if(! Visible ) { return; }

			StringWriter sw = new StringWriter();
			HtmlTextWriter tw = new HtmlTextWriter(sw);
			// RenderContents writes only the children, not the panel's own tag, so the frame table
			// takes the place of the panel element.
			base.RenderContents (tw);
			string windowContent = sw.ToString();
			tw.Close();

			// The hidden field exists only for expandable panels.
			if (Expandable)
			{
				// The name uses UniqueID, under which LoadPostData reads it inside naming containers too.
				writer.WriteLine("<input type=\"hidden\" " +
				"name=\"{2}_hiddenCollapsed\" id=\"{0}_hiddenCollapsed\" " +
				"value=\"{1}\" />", this.ClientID, Collapsed, this.UniqueID);
			}

			switch(FrameType)
			{
				case eFrameType.WindowsOrTablike:
					RenderTabbedWindow(windowContent, writer);
					break;
				case eFrameType.CustomCorners:
					RenderCustomCorners(windowContent, false, writer);
					break;
				case eFrameType.CustomCornersWCaption:
					RenderCustomCorners(windowContent, true, writer);
					break;
				default:
					throw new System.NotImplementedException("Typ " + this.FrameType.ToString() + " neni implementovan");
			}
		}
		
		#endregion

		#region -- IPostBackDataHandler --

		public void RaisePostDataChangedEvent()
		{
		}
		/// <summary>
		/// postDataKey is the UniqueID. Convert.ToBoolean parses "True" or "false"
		/// case-insensitively and returns false when the field is absent, so a panel without the
		/// hidden field has Collapsed set to false on postback. Returning true makes the page call
		/// RaisePostDataChangedEvent, which does nothing.
		/// </summary>
		public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
		{	
			// check whether menu was expanded or collapsed
			bool NewCollapsedValue = Convert.ToBoolean(postCollection[postDataKey + "_hiddenCollapsed"]);
			if (NewCollapsedValue != this.Collapsed )
			{
				Collapsed = NewCollapsedValue;
				// => call will be fired
				return true;
			}
			return false;
		}

		#endregion

		#region -- IPostBackEventHandler --

		/// <summary>
		/// Only the argument "Expand" is acted on; any other value is ignored.
		/// </summary>
		public void RaisePostBackEvent(string eventArgument)
		{
			switch (eventArgument)
			{
				case "Expand" : OnExpanded(EventArgs.Empty); break;
			}
		}

		#endregion

		#region -- ILocalizable --

		private string _lngKey = null;

		[Category("Localization"), DefaultValue("")]
		public string lngKey
		{
			// Without an explicit key, the lower-cased ID is used. The setter lower-cases its
			// value, and assigning null restores the ID default.
			get { return _lngKey == null ? this.ID.ToLower() : _lngKey; }
			set { _lngKey = value == null ? value : value.ToLower(); }
		}

		/// <summary>
		/// Overwrites Caption, including the constructor's default text.
		/// </summary>
		public void Localize(ILocalizationContext lng, string section)
		{
			this.Caption = lng.GetText(section, this.lngKey);
		}
		/// <summary>
		/// Reports the current caption under the key. LanguageKeyList ignores a key that is already
		/// present.
		/// </summary>
		public void getLanguageKeys(LanguageKeyList list)
		{
			list.Add(lngKey, Caption);
		}


		#endregion

	}
}
