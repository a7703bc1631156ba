/*
 * BoundColumn that builds a sort expression from its DataField and writes a record count and an
 * integer sum into its footer. FormatDataValue tallies each non-null value as the base column
 * formats it. When InitializeCell runs for the footer, it prints the tally gathered so far and
 * then resets it.
 */
using System;
using System.Web.UI.WebControls;using cz.belletix.util;
using System.Web.UI;

namespace cz.GarviZo.WebControls
{
    public class ExtendedBoundColumn :
        BoundColumn
    {
        eColumnSorting _columnSortOrder = eColumnSorting.Ascending;
        private eColumnSorting _columnSorting;

        public eColumnSorting ColumnSorting
        {
            get { return _columnSorting; }
            set { _columnSorting = value; }
        }

        internal string getSortExpression()
        {
            switch (_columnSorting)
            {
                case eColumnSorting.Ascending:
                    return String.Format("{0} ASC", DataField);
                case eColumnSorting.Descending:
                    return String.Format("{0} DESC", DataField);
                // In Both mode the direction toggles on each call, and the last direction is kept
                // in ViewState. With DataField "Price" and no stored state, the first call returns
                // "Price DESC" and the next returns "Price ASC". Enum values outside the three
                // cases give an empty expression.
                case eColumnSorting.Both:
                    if (ViewState["ColumnSortOrder"] != null)
                        _columnSortOrder = (eColumnSorting)ViewState["ColumnSortOrder"];
                    if (_columnSortOrder == eColumnSorting.Ascending)
                    {
                        _columnSortOrder = eColumnSorting.Descending;
                        ViewState["ColumnSortOrder"] = _columnSortOrder;
                        return String.Format("{0} DESC", DataField);
                    }
                    else
                    {
                        _columnSortOrder = eColumnSorting.Ascending;
                        ViewState["ColumnSortOrder"] = _columnSortOrder;
                        return String.Format("{0} ASC", DataField);
                    }
                default:
                    return String.Empty;
            }
        }

        /// <summary>
        /// Initiates the cell.
        /// </summary>
        /// <param name="cell">The cell.</param>
        /// <param name="columnIndex">Index of the column.</param>
        /// <param name="itemType">Type of the item.</param>
        public override void InitializeCell(TableCell cell, int columnIndex, ListItemType itemType)
        {
            base.InitializeCell(cell, columnIndex, itemType);

            if (itemType == ListItemType.Footer)
            {
                if (this.DesignMode)
                {
                    cell.Text = "[count]<BR>[sum]";
                }
                else
                {
                    cell.Text = String.Format("count: {0}<BR>sum: {1}", _count, _sum);
                }
                // The totals are reset after the footer is written, so a later rebinding of the
                // same column starts counting from zero.
                _count = 0;
                _sum = 0;
            }
        }

        

        private double _sum;
        private int _count;


        protected override string FormatDataValue(object dataValue)
        {

            if (dataValue != null && dataValue != DBNull.Value)
            {
                // Every non-null value is counted, but only Int32 values are summed. For example,
                // values 3, 4L and "x" give count 3 and sum 3.
                _count++;

                if (dataValue.GetType() == typeof(Int32))
                {
                    _sum += Convert.ToInt32(dataValue);
                }
            }
            return base.FormatDataValue(dataValue);
        }
    }
}
