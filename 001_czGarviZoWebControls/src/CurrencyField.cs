/*
 * Data-control field that displays a numeric field as a currency amount with CSS classes that
 * depend on its sign. Every setting lives in the field's ViewState, so it survives postbacks and
 * is carried to clones through CreateField and CopyProperties. For table cells, OnDataBindField
 * replaces the base binding and reads DataField with the base GetValue. It takes the currency from
 * CurrencyCode, else from the row's CurrencyCodeField column, else uses empty, and formats through
 * Util.ConvertToMoneyWeb.
 */
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using cz.belletix.util;

namespace cz.GarviZo.WebControls
{

    /// <summary>
    /// Class for data bound CurrencyField source 
    /// </summary>
    public class CurrencyField : BoundField
    {

        /// <summary>
        /// The string settings share one pattern. The getter maps a missing entry to empty, and the
        /// setter compares the null-normalized new value with that getter, so assigning null or
        /// empty to an unset property stores nothing and raises no change. A real change stores the
        /// value as given and calls OnFieldChanged.
        /// </summary>
        public string CurrencyCodeField
        {
            get
            {
                return (string)(ViewState["cfield"]) ?? String.Empty;
            }
            set
            {
                string newValue = value ?? String.Empty;
                if (newValue != CurrencyCodeField)
                {
                    ViewState["cfield"] = value;
                    OnFieldChanged();
                }
            }
        }


        public string CurrencyCode
        {
            get
            {
                return (string)(ViewState["ccode"]) ?? String.Empty;
            }
            set
            {
                string newValue = value ?? String.Empty;
                if (newValue != CurrencyCode)
                {
                    ViewState["ccode"] = value;
                    OnFieldChanged();
                }
            }
        }

        public bool FormatEmptyData
        {
            get
            {
                // The ?? is applied before the cast, so a missing entry reads as false instead of
                // failing to unbox.
                return (bool)(ViewState["fed"] ?? false);
            }
            set
            {

                if (value != FormatEmptyData)
                {
                    ViewState["fed"] = value;
                    OnFieldChanged();
                }
            }
        }

        public string EmptyDataText
        {
            get
            {
                return (string)(ViewState["etext"]) ?? String.Empty;
            }
            set
            {
                string newValue = value ?? String.Empty;
                if (newValue != EmptyDataText)
                {
                    ViewState["etext"] = value;
                    OnFieldChanged();
                }
            }
        }

        public string NegativeCssClass
        {
            get
            {
                return (string)(ViewState["cssneg"]) ?? String.Empty;
            }
            set
            {
                string newValue = value ?? String.Empty;
                if (newValue != NegativeCssClass)
                {
                    ViewState["cssneg"] = value;
                    OnFieldChanged();
                }
            }
        }

        public string ZeroCssClass
        {
            get
            {
                return (string)(ViewState["css0"]) ?? String.Empty;
            }
            set
            {
                string newValue = value ?? String.Empty;
                if (newValue != ZeroCssClass)
                {
                    ViewState["css0"] = value;
                    OnFieldChanged();
                }
            }
        }

        public string PositiveCssClass
        {
            get
            {
                return (string)(ViewState["csspos"]) ?? String.Empty;
            }
            set
            {
                string newValue = value ?? String.Empty;
                if (newValue != PositiveCssClass)
                {
                    ViewState["csspos"] = value;
                    OnFieldChanged();
                }
            }
        }

        /// <summary>
        /// Copies every setting of this class onto the clone after the base settings. The cast
        /// holds because CreateField below returns a CurrencyField. A new setting must be added
        /// here too, or cloned fields will lose it.
        /// </summary>
        protected override void CopyProperties(DataControlField newField)
        {
            base.CopyProperties(newField);

            CurrencyField newCurrencyField = (CurrencyField)newField;

            newCurrencyField.CurrencyCodeField = CurrencyCodeField;
            newCurrencyField.CurrencyCode = CurrencyCode;
            newCurrencyField.FormatEmptyData = FormatEmptyData;
            newCurrencyField.EmptyDataText = EmptyDataText;
            newCurrencyField.NegativeCssClass = NegativeCssClass;
            newCurrencyField.ZeroCssClass = ZeroCssClass;
            newCurrencyField.PositiveCssClass = PositiveCssClass;
        }

        /// <summary>
        /// Vytvoří instanci třídy CurrencyField.
        /// </summary>
        /// <returns>DataControlField.</returns>
        protected override DataControlField CreateField()
        {
            return new CurrencyField();
        }

        /// <summary>
        /// Inicializuje pole datového zdroje formátováním. 
        /// </summary>
        /// <param name="enableSorting">true, chcete-li povolit řazení u vázaného sloupce, jinak false.</param>
        /// <param name="control">Řídicí prvek, který obsahuje toto pole datového zdroje.</param>
        /// <returns></returns>
        public override bool Initialize(bool enableSorting, Control control)
        {
            // Alignment is set before the base initialization on every call, so right alignment
            // replaces any horizontal alignment given for item and footer styles.
            ItemStyle.HorizontalAlign = HorizontalAlign.Right;
            FooterStyle.HorizontalAlign = HorizontalAlign.Right;
            return base.Initialize(enableSorting, control);
        }
        
        private object getDataValue(object dataItem, string field)
        {
            System.ComponentModel.PropertyDescriptor pd = System.ComponentModel.TypeDescriptor.GetProperties(dataItem).Find(field, true);
            if (pd == null)
            {
                throw new System.IndexOutOfRangeException(String.Format("Filed [{0}] wasn found in specified datasource", field));
            }
            return pd.GetValue(dataItem);
        }

        protected override void OnDataBindField(object sender, EventArgs e)
        {
            TableCell tc = sender as TableCell;
            // Only table cells get currency formatting, and any other sender falls back to the
            // base binding. For cells the base binding is not run at all, so this method alone
            // decides the text.
            if (tc == null)
            {
                base.OnDataBindField(sender, e);
                return;
            }

            object val = GetValue(tc.NamingContainer);
            object rowDataItem = DataBinder.GetDataItem(tc.NamingContainer);
            double fbValue;
            // For an empty value with FormatEmptyData off, EmptyDataText is written if set;
            // otherwise the method returns and the cell text stays as it was. With FormatEmptyData
            // on, the amount is formatted as 0.
            if (Util.IsDBNull(val))
            {
                if (!FormatEmptyData)
                {
                    if (String.IsNullOrEmpty(EmptyDataText))
                        return;
                    else
                        tc.Text = EmptyDataText;
                    return;
                }
                else
                {
                    fbValue = 0;
                }
            }
            else
            {
                fbValue = Convert.ToDouble(val);
            }
            // Unlike CurrencyColumn, neither currency source is required; with both empty, the
            // currency argument is an empty string. The row lookup ignores case and throws
            // IndexOutOfRangeException for an unknown column name.
            string currency = (!String.IsNullOrEmpty(CurrencyCode) ? CurrencyCode : 
                (!String.IsNullOrEmpty(CurrencyCodeField) ? 
                    Convert.ToString(getDataValue(rowDataItem,CurrencyCodeField)) : string.Empty));
            tc.Text = Util.ConvertToMoneyWeb(fbValue , currency);

            // At most one class is chosen by sign; for example, 15 gets PositiveCssClass. It is
            // appended to the existing CssClass with no separator.
            if (fbValue == 0 && !String.IsNullOrEmpty(ZeroCssClass))
                tc.CssClass += ZeroCssClass;
            if (fbValue < 0 && !String.IsNullOrEmpty(NegativeCssClass))
                tc.CssClass += NegativeCssClass;
            if (fbValue > 0 && !String.IsNullOrEmpty(PositiveCssClass))
                tc.CssClass += PositiveCssClass;
        }
    }
}
