/*
 * Label that shows Value as a currency amount and switches its CssClass for negative or zero
 * amounts. The text is computed in OnPreRender, so Value and CurrencyCode can be set at any
 * earlier point in the page lifecycle. The formatted text replaces any Text set before.
 */
using System;
using System.Web.UI.WebControls;
using System.ComponentModel;
using cz.belletix.util;

namespace cz.GarviZo.WebControls
{
    public class CurrencyLabel :
        System.Web.UI.WebControls.Label
    {
       

        private string _currencyCode;
        private string _zeroCssClass;
        private string _negativeCssClass;
        private bool _formatBlankValue;
        private object _value;

        public CurrencyLabel()
        {

        }

        [CategoryAttribute("Currency"),
        DescriptionAttribute("Code of displayed currency"),
        DefaultValueAttribute("")]
        public string CurrencyCode
        {
            // Reads prefer ViewState: when a "code" entry exists, it overwrites the field on every
            // get. The setter writes only the field, so while such an entry exists, an assigned
            // value is not what the getter returns.
            get 
            {
                object oVal = ViewState["code"];
                if (oVal != null)
                {
                    _currencyCode = Convert.ToString(oVal);
                }
                return _currencyCode; 
            }
            set { _currencyCode = value; }
        }

        [CategoryAttribute("Currency"),
        DescriptionAttribute("CssClass of value equals to zero"),
        DefaultValueAttribute("")]
        public string ZeroCssClass
        {
            get { return _zeroCssClass; }
            set { _zeroCssClass = value; }
        }

        [CategoryAttribute("Currency"),
        DescriptionAttribute("CssClass of negative value"),
        DefaultValueAttribute("")]
        public string NegativeCssClass
        {
            get { return _negativeCssClass; }
            set { _negativeCssClass = value; }
        }

        /// <summary>
        /// Enforces the  format blank value.
        /// </summary>
        /// <value><c>true</c> if [format blank value]; otherwise, <c>false</c>.</value>
        [Description("Enables formating of null value, null will be converted to zero, otherwise default Text of control will be displayed"),
            CategoryAttribute("Currency"),
        DefaultValueAttribute(false)]
        public bool FormatBlankValue
        {
            get { return _formatBlankValue; }
            set { _formatBlankValue = value; }
        }

        [CategoryAttribute("Currency"),
        DescriptionAttribute("Value of control, if value is null and FormatBlankValue is set to false, default Text property of control will be displayed"),
        DefaultValueAttribute("")]
        public object Value
        {
            // Uses the same ViewState-first read as CurrencyCode, with the "value" entry.
            get 
            {
                object oVal = ViewState["value"];
                if (oVal != null)
                {
                    _value = oVal;
                }
                return _value; 
            }
            set { _value = value; }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            if(FormatBlankValue || (Value != null && Value != DBNull.Value))
            {
                double fbValue = (Value != null && Value != DBNull.Value ? Convert.ToDouble(Value) : 0);
                Text = Util.ConvertToMoney(fbValue, CurrencyCode);
                // CssClass is replaced, not appended, and only for negative or zero amounts;
                // positive amounts keep the configured CssClass. For example, -3 with
                // NegativeCssClass set renders with that class alone.
                if (!String.IsNullOrEmpty(NegativeCssClass) && fbValue < 0)
                {
                    CssClass = NegativeCssClass;
                }
                if (!String.IsNullOrEmpty(ZeroCssClass) && fbValue == 0)
                {
                    CssClass = ZeroCssClass;
                }
            }
        }
    }
}
