using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using cz.belletix.util;


namespace cz.GarviZo.WebControls.Forms
{
	/// <summary>
	/// Check box list rendered as static text outside edit mode.
	/// </summary>
	public class FormCheckBoxList : CheckBoxList
	{
		/// <summary>
		/// Alternative string instead of empty list
		/// </summary>
		public string StaticEmptyText
		{
			get {return _staticEmptyText;}
			set {_staticEmptyText = value;}
		}
		/// <summary>
		/// Item separator for static list
		/// </summary>
		public string StaticItemSeparator
		{
			get {return _staticItemSeparator;}
			set {_staticItemSeparator = value;}
		}

		#region Protected stuff
		#region State Management
		private string _staticEmptyText = "";
		private string _staticItemSeparator = "<br />";
		#endregion

		#region Render
		protected override void Render(HtmlTextWriter writer)
		{
			// Only a page implementing IFormPage can enable edit mode; any other page always gets
			// the static text.
			if (this.Page is IFormPage && ((IFormPage) this.Page).IsEditMode)
			{
				base.Render (writer);
				return;
			}

			// staticke vypisy
			bool prvni = false;
			for (int i=0; i<this.Items.Count; i++)
			{
				if (this.Items[i].Selected)
				{
					// The hidden field posts "on" under the same name the item's checkbox would
					// use, so selections survive postback while no checkbox is rendered.
					this.Page.ClientScript.RegisterHiddenField(this.UniqueID + "$" + i.ToString(), "on");
					if (!prvni) 
					{
						prvni = true;
					}
					else
					{
						// The separator goes before every selected item except the first, so none
						// trails the list.
						writer.Write (_staticItemSeparator);
					}
					writer.Write (HttpUtility.HtmlEncode(this.Items[i].Text));
				}
			}
			if (!prvni)
			{
				// Written only when no item is selected.
				writer.Write (_staticEmptyText);
			}
		}
		#endregion
		#endregion

	}
}
