/*
 * Grid column that shows a configured default text instead of a bound value when that value is
 * null, DBNull or equal to a default for its type. InitializeCell hooks CellDataBinding onto
 * data-row cells. At bind time the handler reads DataField from the row's item through
 * getDataValue and gets a comparison value of the same runtime type from getDefaultValue. When the
 * two match, it calls SetCell to overwrite the cell. The default is DefaultValue converted to that
 * type if one is set, and otherwise a built-in zero-like value for the type.
 */
using System;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.ComponentModel;
using System.Web.UI.Design;
using cz.belletix.util;
using System.Reflection;

namespace cz.GarviZo.WebControls
{
    [Serializable]
    [DataObject(true)]
    public class BoundColumnDefVal :
        BoundColumn
    {
        private string _defaultValueFormat;
        private string _defaultClass;
        private string _defaultValue;
        private string _defaultValueText = String.Empty;


        public string DefaultValueFormat
        {
            get { return _defaultValueFormat; }
            set { _defaultValueFormat = value; }
        }

        public string DefaultClass
        {
            get { return _defaultClass; }
            set { _defaultClass = value; }
        }

        public string DefaultValue
        {
            get { return _defaultValue; }
            set { _defaultValue = value; }
        }

        public string DefaultValueText
        {
            get { return _defaultValueText; }
            set { _defaultValueText = value; }
        }

        public override void InitializeCell(TableCell cell, int columnIndex, ListItemType itemType)
        {
            base.InitializeCell(cell, columnIndex, itemType);
            if (!DesignMode)
            {
                if (itemType == ListItemType.Item || itemType == ListItemType.AlternatingItem || itemType == ListItemType.SelectedItem)
                {
                    // Subscribed after the base call, so at binding time it runs after any handler
                    // the base column attached to the same cell, and its text replaces theirs.
                    // Edit, header and footer rows are left to the base column.
                    cell.DataBinding += new EventHandler(CellDataBinding);
                }
            }
        }

        private object getDataValue(object dataItem, string field)
        {
            // The lookup ignores case and goes through TypeDescriptor, so it finds both plain
            // object properties and the columns a data row view exposes. A missing field throws
            // instead of yielding null.
            System.ComponentModel.PropertyDescriptor pd = System.ComponentModel.TypeDescriptor.GetProperties(dataItem).Find(field, true);
            if (pd == null)
            {
                throw new IndexOutOfRangeException(String.Format("Filed [{0}] wasn found in specified datasource", field));
            }
            return pd.GetValue(dataItem);
        }

        private void CellDataBinding(object sender, EventArgs e)
        {
            TableCell cell = sender as TableCell;
            DataGridItem row = (DataGridItem)cell.NamingContainer;
            try
            {

                object value = getDataValue(row.DataItem, DataField);
                if (value == DBNull.Value || value == null)
                {
                    SetCell(cell);
                    return;
                }
                Type testType = value.GetType();
                object defautVal = getDefaultValue(testType);


                // The comparison uses ToString text, not Equals. An Int32 0 against the default 0
                // gives "0" == "0", so the default text is shown. With DefaultValue "-1", a value
                // of -1 matches and 0 no longer does. When nothing matches, the cell keeps the
                // base column's text.
                if (value.ToString() == defautVal.ToString())
                {
                    SetCell(cell);
                }



            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Builds the replacement text from DefaultValueText alone, or passed as {0} into
        /// DefaultValueFormat: format "({0})" with text "n/a" gives "(n/a)". The result then also
        /// goes through the column's FormatDataValue. DefaultClass is appended to the existing
        /// CssClass as given, with no separator inserted.
        /// </summary>
        private void SetCell(TableCell cell)
        {
            string text = _defaultValueText;
            if (!string.IsNullOrEmpty(_defaultValueFormat))
            {
                text = String.Format(_defaultValueFormat, _defaultValueText);
            }
            cell.Text = FormatDataValue(text.ToString());
            if (!String.IsNullOrEmpty(_defaultClass))
            {
                cell.CssClass += _defaultClass;
            }
        }


        private object getDefaultValue(Type type)
        {
            // An explicit DefaultValue takes precedence and is converted to the bound value's
            // runtime type, so "0" becomes Int32 0 or Decimal 0 depending on the row. A string
            // that cannot be converted makes the bind throw an ApplicationException naming the
            // value and the type.
            if (!String.IsNullOrEmpty(_defaultValue))
            {
                try
                {
                    return Convert.ChangeType(_defaultValue, type);
                }
                catch (Exception ex)
                {
                    throw new ApplicationException(string.Format("Unable to cast defaultValue {0} to Type: {1}", _defaultValue, type.Name), ex);
                }
            }

            {
                if (type == typeof(DateTime))
                {
                    return DateTime.MinValue;
                }
                else if (type == typeof(Int32))
                {
                    return 0;
                }
                else if (type == typeof(Decimal))
                {
                    return Decimal.Zero;
                }
                else if (type == typeof(Double))
                {
                    return 0.0;
                }
                else if (type == typeof(Int64))
                {
                    return 0L;
                }
                else if (type == typeof(UInt64))
                {
                    return 0u;
                }
                else if (type == typeof(String))
                {
                    return string.Empty;
                }
                else if (type == typeof(TimeSpan))
                {
                    return TimeSpan.Zero;
                }
                else if (type == typeof(DBNull))
                {
                    return String.Empty;
                }
                else if (type.IsEnum)
                {
                    return Enum.ToObject(type, 0);
                }
                else if (type.IsValueType)
                {
                    // Any other value type (bool, short, byte, ...) has its zero value as default.
                    return Activator.CreateInstance(type);
                }
                else
                {
                    // Any reference type not listed makes the bind throw, even when the value
                    // itself would display normally.
                    throw new NotImplementedException(type.ToString());
                }

            }
        }


    }
}
