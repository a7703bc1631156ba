/*
 * Provides label, hyperlink, GridView bound field and DataGrid bound column variants that cut text
 * longer than MaxTextLength. The cut text keeps MaxTextLength - 1 characters plus one ellipsis
 * character (Unicode 8230), and the full text goes into the tooltip. The label and hyperlink
 * change Text and ToolTip only while rendering and restore them afterwards, so OriginalText and
 * later reads see the full text. The field and column shorten each cell during data binding. Both
 * keep the length in view state, and the field also copies it to clones.
 */
using System;
using System.Drawing.Design;
using System.Web.UI;

namespace cz.ZentaVia.Web.Controls
{
	public class EllipsisLabel : System.Web.UI.WebControls.Label, IEllipsisControl
	{
        /// <summary>
        /// Stored in ViewState; the default of 0 turns shortening off.
        /// </summary>
        public int MaxTextLength
        {
            get { return (int?)ViewState["ml"] ?? 0; }
            set { ViewState["ml"] = value; }
        }

		public string OriginalText
		{
			get { return this.Text; }
		}

		protected override void Render(HtmlTextWriter writer)
		{
            String orig = null;
            String origtt =  null;
            // With MaxTextLength 10, a 15-character text renders 9 characters plus one appended
            // character, 10 in total. An existing tooltip is kept after the full text, joined by "
            // - ".
            if (this.Text.Length > MaxTextLength && MaxTextLength > 0)
            {
                orig = this.Text;
                this.Text = this.Text.Substring(0, MaxTextLength - 1) + Char.ConvertFromUtf32(8230);
                origtt = this.ToolTip;
                this.ToolTip = String.IsNullOrEmpty(origtt) ? orig : orig + " - " + origtt;
            }

			base.Render(writer);

            // Text and tooltip are put back after rendering, so later reads of Text, ToolTip and
            // OriginalText see the original values.
            if (orig != null)
            {
                this.Text = orig;
                this.ToolTip = origtt;
            }

		}



	}

	public class EllipsisHyperlink : System.Web.UI.WebControls.HyperLink, IEllipsisControl
	{
		public int MaxTextLength
		{
            get { return (int?)ViewState["ml"] ?? 0; }
            set { ViewState["ml"] = value; }
		}

		public string OriginalText
		{
			get { return this.Text; }
		}

		protected override void Render(HtmlTextWriter writer)
		{
            String orig = null;
            String origtt = null;
            // Uses the same shortening and restore rules as EllipsisLabel.
            if (this.Text.Length > MaxTextLength && MaxTextLength > 0)
            {
                orig = this.Text;
                this.Text = this.Text.Substring(0, MaxTextLength - 1) + Char.ConvertFromUtf32(8230);
                origtt = this.ToolTip;
                this.ToolTip = String.IsNullOrEmpty(origtt) ? orig : orig + " - " + origtt;
            }

			base.Render(writer);

            if (orig != null)
            {
                this.Text = orig;
                this.ToolTip = origtt;
            }
		}



	}

	public class EllipsisBoundFiled : System.Web.UI.WebControls.BoundField
	{
        /// <summary>
        /// Cached value of MaxTextLength, where 0 means it has not yet been read from view state.
        /// </summary>
        private int _maxTextLength = 0;


        public int MaxTextLength
        {            
            
            get
            {
                // A length never stored in view state reads as 1.
                if (_maxTextLength <= 0)
                    _maxTextLength = (int?)ViewState["mtl"] ?? 1;

                return _maxTextLength;
            }

            set
            {
                _maxTextLength = value;
                ViewState["mtl"] = value;
                // OnFieldChanged tells the owning grid that the field definition changed.
                this.OnFieldChanged();
            }
        }

        protected override void CopyProperties(System.Web.UI.WebControls.DataControlField newField)
        {
            // Clones made through CreateField get the same MaxTextLength.
            base.CopyProperties(newField);
            ((EllipsisBoundFiled)newField).MaxTextLength = this.MaxTextLength;
        }

        protected override System.Web.UI.WebControls.DataControlField CreateField()
        {
            return new EllipsisBoundFiled();
        }
        
        protected override void OnDataBindField(object sender, EventArgs e)
        {
            System.Web.UI.WebControls.TableCell cell = sender as System.Web.UI.WebControls.TableCell;
     
            if (cell == null)
            {
                base.OnDataBindField(sender, e);
                return;
            }
            
            // The cell's naming container is the row, from which GetValue reads the bound value.
            Object cellValue = GetValue(cell.NamingContainer);
            String value = FormatDataValue(cellValue, false);

            bool useHtmlEncode = SupportsHtmlEncode && HtmlEncode;

            if (String.IsNullOrEmpty(value))
            {
                // Empty values render as a non-breaking space rather than an empty cell.
                cell.Text = "&nbsp;";
            }
            else if (value.Length <= this.MaxTextLength)
            {
                cell.Text = (useHtmlEncode) ? System.Web.HttpUtility.HtmlEncode(value) : value;
            }
            else
            {
                // The tooltip holds the full value. With MaxTextLength 5, "abcdefgh" becomes
                // "abcd" plus the ellipsis, encoded when HtmlEncode is on.
                cell.ToolTip = value;
                
                value = value.Substring(0, MaxTextLength - 1) + Char.ConvertFromUtf32(8230);
                cell.Text = (useHtmlEncode) ? System.Web.HttpUtility.HtmlEncode(value) : value;
            }
        }

	}

	public class EllipsisBoundColumn : System.Web.UI.WebControls.BoundColumn
	{
        private int _maxTextLength = 0;

		public int MaxTextLength
		{

            get
            {
                if (_maxTextLength <= 0)
                    _maxTextLength = (int?)ViewState["mtl"] ?? 1;

                return _maxTextLength;
            }

            set
            {
                _maxTextLength = value;
                ViewState["mtl"] = value;
                this.OnColumnChanged();
            }


		}


		public override void InitializeCell(System.Web.UI.WebControls.TableCell cell, int columnIndex, System.Web.UI.WebControls.ListItemType itemType)
		{
			base.InitializeCell (cell, columnIndex, itemType);

			// Only item, alternating and selected rows get the binding handler, and only outside
			// the designer when the cached length is positive.
			if (!this.DesignMode && _maxTextLength > 0)
			{
                if (itemType == System.Web.UI.WebControls.ListItemType.Item || itemType == System.Web.UI.WebControls.ListItemType.AlternatingItem || itemType == System.Web.UI.WebControls.ListItemType.SelectedItem)
                    cell.DataBinding += new EventHandler(CellDataBinding);

			}
		}


		private void CellDataBinding(Object sender, EventArgs e)
		{
            System.Web.UI.WebControls.TableCell cell = sender as System.Web.UI.WebControls.TableCell;

			if (String.IsNullOrEmpty(this.DataField))
				return;

			// Cells that are empty or hold only a non-breaking space are left unchanged.
			if (cell.Text == string.Empty || cell.Text == "&nbsp;")
				return;

			//Get the value to display
            System.Web.UI.WebControls.DataGridItem container = (System.Web.UI.WebControls.DataGridItem)cell.NamingContainer;
			// The value is read from the row's DataItem by property lookup, not from the cell
			// text.
			string value = base.FormatDataValue(getDataValue(container.DataItem, DataField));
			
			if (String.IsNullOrEmpty(value)) 
			{
				return;
			}
			else if (value.Length <= this.MaxTextLength)
			{
				// Values within the limit are written as formatted, without HTML encoding.
				cell.Text = value;
			}
			else
			{
                cell.ToolTip = value;

                cell.Text = value.Substring(0, MaxTextLength - 1) + Char.ConvertFromUtf32(8230);
			}
		}

		private object getDataValue(object dataItem, String field)
		{
			// Find with ignoreCase set to true matches the field name in any case. A missing
			// property throws IndexOutOfRangeException.
			System.ComponentModel.PropertyDescriptor p = System.ComponentModel.TypeDescriptor.GetProperties(dataItem).Find(field, true);

			if (p == null)
			{
				throw new IndexOutOfRangeException(String.Format("Filed [{0}] wasn found in specified datasource", field));
			}

			return p.GetValue(dataItem);
		}
	}
}
