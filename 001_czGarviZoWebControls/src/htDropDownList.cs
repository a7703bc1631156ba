/*
 * Drop-down that treats each item whose Value equals DividerValue as the start of an option group
 * labelled with its Text. When the page implements IPrintablePage and IsPrint is true, it renders
 * only the selected item's text instead of a select element.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI;

namespace cz.GarviZo.WebControls
{
	public class htDropDownList : DropDownList
	{

		protected bool _isPrint;

		private string _dividerValue = "#DIVIDER#";
		private string _dividerCss = String.Empty;


		public string DividerValue
		{
			get { return _dividerValue; }
			set { _dividerValue = value; }
		}
		public string DividerCss
		{
			get { return _dividerCss; }
			set { _dividerCss = value; }
		}


		public htDropDownList() : base()
		{
		}

		protected override void OnPreRender(EventArgs e)
		{
			// The print flag is captured before rendering, and Render relies on it. A page without
			// IPrintablePage always renders normally.
			_isPrint = (Page is IPrintablePage) ? ((IPrintablePage)Page).IsPrint : false;
			base.OnPreRender (e);
		}

		protected override void Render(HtmlTextWriter writer)
		{
			if (_isPrint)
			{
				// With no items or no selection, a non-breaking space stands in for the value.
				if (Items.Count <= 0 || SelectedIndex < 0)
				{
					writer.Write("&nbsp;"); return;
				}
				writer.Write("<span>{0}</span>", HttpUtility.HtmlEncode(base.SelectedItem.Text));
				return;
			}
			base.Render(writer);
		}

		protected override void RenderContents(HtmlTextWriter writer)
		{
			if (Items == null) { return; }
			if (Items.Count <= 0) { return; }
			bool _divider = false;
			foreach (ListItem _item in Items)
			{
				string _curCSS = String.Empty;
				// For example, items A, divider "Fruit", B, divider "Veg", C give A, then an
				// optgroup "Fruit" containing B, then an optgroup "Veg" containing C. Options
				// before the first divider stay outside any group. Each later divider closes the
				// open group, and the group still open at the end is closed there.
				if (string.Compare(_item.Value, _dividerValue) == 0)
				{
					if (_divider)
					{
						writer.WriteEndTag("optgroup");
					}
					else
					{
						_divider = true;
					}

					writer.Write("<optgroup label=\"{0}\">", HttpUtility.HtmlEncode(_item.Text));
				}
				else
				{

					writer.WriteBeginTag("option");
					if (_item.Selected) { writer.WriteAttribute("selected", "selected", false); }
					writer.WriteAttribute("value", _item.Value, false);
					if (_curCSS.Length > 0) { writer.WriteAttribute("class", _curCSS); }
					if (_item.Attributes.Count > 0) { _item.Attributes.Render(writer); }
					writer.Write('>');
					HttpUtility.HtmlEncode(_item.Text, writer);
					writer.WriteEndTag("option");
				}
			}
			if (_divider)
			{
				writer.WriteEndTag("optgroup");
			}
		}

	}
}
