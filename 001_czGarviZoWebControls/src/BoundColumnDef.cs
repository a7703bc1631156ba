/*
 * Grid column that binds a field like a normal bound column and adds two fallbacks for null or
 * DBNull values. One is a fixed DefaultText, applied while formatting. The other is a
 * DefaultValueField, read from the same row by a DataBinding handler that InitializeCell attaches
 * to data cells. When DefaultText is set, formatting already fills the cell, so the handler finds
 * the cell non-empty and leaves it.
 */
using System;
using System.Web.UI.HtmlControls;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;

namespace cz.GarviZo.WebControls
{
	/// <summary>
	/// Represents a column which cell content comes from a field of bind DataSource.
	/// Special case is feature of showing default value.
	/// </summary>
	public class BoundColumnDef : System.Web.UI.WebControls.BoundColumn
	{
        #region WebControls UI spec

        private string _defaultText;

        [Browsable(true)]
        [Category("Appearance")]
        [DefaultValue((string)null)]
        [Description("Text used when DataField is null or DBNull")]
        public string DefaultText
        {
            get { return _defaultText; }
            set { _defaultText = value; }
        }

        private string _defaultValueField;

        [Browsable(true)]
        [Category("Data")]
        [Bindable(true)]
        [Description("Data field which will be used as default value source when DataField is null or DBNull")]
        public string DefaultValueField
        {
            get { return _defaultValueField; }
            set { _defaultValueField = value; }
        }

        #endregion

        #region Construct

        /// <summary>
        /// Default Cnstructor
        /// </summary>
        public BoundColumnDef() { }

        #endregion

        #region Inherited

        /// <summary>
        /// The handler is attached after base.InitializeCell, so the base column's own binding runs
        /// first and the cell already holds the formatted field when CellDataBinding checks it.
        /// Header, footer and edit rows get no handler, and none is attached in design mode or when
        /// DefaultValueField is empty.
        /// </summary>
        public override void InitializeCell(TableCell cell, int columnIndex, ListItemType itemType)
        {
            base.InitializeCell(cell, columnIndex, itemType);
            if (!this.DesignMode && (!String.IsNullOrEmpty(_defaultValueField)))
            {
                if ((itemType == ListItemType.Item) | (itemType == ListItemType.AlternatingItem) | (itemType == ListItemType.SelectedItem))
                    cell.DataBinding += new EventHandler(this.CellDataBinding);
            }
        }

        /// <summary>
        /// Any non-null DefaultText, even an empty string, replaces a null or DBNull value; with
        /// DefaultText null the base formatting is used.
        /// </summary>
        protected override string FormatDataValue(object dataValue)
        {
            if ((dataValue == null) || (dataValue == System.DBNull.Value))
            {
                if (_defaultText != null) return _defaultText;
            }
            return base.FormatDataValue(dataValue);
        }

        /// <summary>
        /// Looks the field up by property name through TypeDescriptor, ignoring case, so it works
        /// for plain objects and for row views whose columns appear as properties. An unknown name
        /// throws IndexOutOfRangeException.
        /// </summary>
        private object getDataValue(object dataItem, string field)
        {
            PropertyDescriptor desc = TypeDescriptor.GetProperties(dataItem).Find(field, true);
            if (desc == null) throw new IndexOutOfRangeException(string.Format("Filed [{0}] wasn found in specified datasource", field));

            return desc.GetValue(dataItem);
        }

        /// <summary>
        /// A cell that is empty or holds only "&amp;nbsp;" counts as blank and is refilled from
        /// DefaultValueField of the row's data item. This goes through the base formatting, so
        /// DefaultText does not apply to the fallback value.
        /// </summary>
        private void CellDataBinding(object sender, System.EventArgs e)
        {
            TableCell cell = sender as TableCell;
            if ((cell.Text != string.Empty) && (cell.Text != "&nbsp;")) return;
            DataGridItem item = (DataGridItem)cell.NamingContainer;
            cell.Text = base.FormatDataValue(getDataValue(item.DataItem, _defaultValueField));
        }


        #endregion
    }
}
