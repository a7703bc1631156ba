/*
 * Grid column that renders a numeric field as a currency amount and tags the cell with a CSS class
 * chosen by the amount's sign. Initialize right-aligns items and footer. InitializeCell attaches
 * CellDataBinding to data-row cells only when a fixed CurrencyCode or a per-row CurrencyField is
 * set; otherwise the column behaves as a plain BoundColumn. At bind time the handler reads
 * DataField, and the currency field when needed, from the row item via getDataValue, then formats
 * with Util.ConvertToMoneyWeb.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI.WebControls;using cz.belletix.util;
using System.Web.UI;
using System.ComponentModel;

namespace cz.GarviZo.WebControls
{
    [Serializable]
    [DataObject(true)]
    public class CurrencyColumn :
        BoundColumn
    {

        private string _currencyField;

        [Browsable(true)]
        [Category("Data")]
        [Bindable(true)]

        public string CurrencyField
        {
            get { return _currencyField; }
            set { _currencyField = value; }
        }

        private string _currencyCode;

        public string CurrencyCode
        {
            get { return _currencyCode; }
            set { _currencyCode = value; }
        }

        private bool _formatEmptyData;

        public bool FormatEmptyData
        {
            get { return _formatEmptyData; }
            set { _formatEmptyData = value; }
        }

        private string _emptyDataText;

        public string EmptyDataText
        {
            get { return _emptyDataText; }
            set { _emptyDataText = value; }
        }

        private string _negativeClass;

        public string NegativeCssClass
        {
            get { return _negativeClass; }
            set { _negativeClass = value; }
        }

        private string _zeroClass;

        public string ZeroCssClass
        {
            get { return _zeroClass; }
            set { _zeroClass = value; }
        }

        private string _positiveClass;

        public string PositiveCssClass
        {
            get { return _positiveClass; }
            set { _positiveClass = value; }
        }

        public CurrencyColumn() : base()
        {

        }

        public override void Initialize()
        {
            base.Initialize();
            ItemStyle.HorizontalAlign = HorizontalAlign.Right;
            FooterStyle.HorizontalAlign = HorizontalAlign.Right;

        }

       

        public override void InitializeCell(TableCell cell, int columnIndex, ListItemType itemType)
        {
            base.InitializeCell(cell, columnIndex, itemType);
            if (!DesignMode)
            {
                if (!string.IsNullOrEmpty(_currencyField) || !string.IsNullOrEmpty(_currencyCode))
                {
                    if (itemType == ListItemType.Item || itemType == ListItemType.AlternatingItem || itemType == ListItemType.SelectedItem)
                    {
                        cell.DataBinding += new EventHandler(CellDataBinding);
                    }
                }
            }
        }

        /// <summary>
        /// Gets value of passed fields from specified dataitem
        /// </summary>
        /// <param name="dataItem">Acturel DataItem</param>
        /// <param name="field">Name of field</param>
        /// <returns>Value of DataItem.Field</returns>
        private object getDataValue(object dataItem, string field) 
        {
            // The lookup ignores case and serves both DataField and CurrencyField. An unknown name
            // throws IndexOutOfRangeException.
            System.ComponentModel.PropertyDescriptor pd = System.ComponentModel.TypeDescriptor.GetProperties(dataItem).Find(field, true);
            if (pd == null)
            {
                throw new System.IndexOutOfRangeException(String.Format("Filed [{0}] wasn found in specified datasource",field));
            }
            return pd.GetValue(dataItem);
        }

        private void CellDataBinding(object sender, EventArgs e)
        {
            TableCell cell = sender as TableCell;
            DataGridItem row = (DataGridItem)cell.NamingContainer;
            try
            {
                double val = 0;

                

                object value = getDataValue(row.DataItem, DataField);
                // For null or DBNull with FormatEmptyData off, EmptyDataText replaces the cell
                // text if set, and otherwise the cell keeps the text it already has. With
                // FormatEmptyData on, the amount is formatted as 0.
                if (value == DBNull.Value || value == null)
                {
                    if (!_formatEmptyData)
                    {
                        if (string.IsNullOrEmpty(_emptyDataText))
                            return;
                        else
                            cell.Text = _emptyDataText;
                        return;
                    }
                    else
                    {
                        val = 0;
                    }
                }
                else
                {
                    val = Convert.ToDouble(value);
                }
                // A fixed CurrencyCode wins over the per-row field. The handler is attached only
                // when at least one of them is set, so reaching the field lookup means
                // CurrencyField is non-empty.
                string currency = (!String.IsNullOrEmpty(_currencyCode) ? _currencyCode : Convert.ToString(getDataValue(row.DataItem, _currencyField)));
                cell.Text = Util.ConvertToMoneyWeb(val, currency);

                // The three checks exclude each other, so at most one class is added. For example,
                // -12.5 gets only NegativeCssClass, and 0 (including an empty value formatted as
                // 0) gets only ZeroCssClass. Classes are appended to CssClass as given, with no
                // separator.
                if (val == 0 && !string.IsNullOrEmpty(_zeroClass))
                {
                    cell.CssClass += _zeroClass;
                } 
                if (val < 0 && !string.IsNullOrEmpty(_negativeClass))
                {
                    cell.CssClass += _negativeClass;
                }
                if (val > 0 && !string.IsNullOrEmpty(_positiveClass))
                {
                    cell.CssClass += _positiveClass;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


    }
}
