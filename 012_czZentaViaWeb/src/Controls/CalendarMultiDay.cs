/*
 * Picker for several separate dates. The text box lists them joined by the locale ValueSeparator,
 * and flatpickr runs in multiple mode. On postback, TextChanged parses the text into sorted,
 * distinct dates, stores them in ViewState and raises DatesChanged only when the set differs from
 * the previous one.
 */
namespace cz.ZentaVia.Web.Controls {
    using cz.ZentaVia.Core;
    using System;
    using System.Linq;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    public class CalendarMultiDay : CalendarMultiDayBase {
        protected TextBox textBoxInstance;

        public event EventHandler<DateListEventArgs> DatesChanged;

		/// <summary>
		/// The setter rewrites the text box from the array, and null or empty clears it.
		/// </summary>
		public DateTime[] Dates {
			get { return (DateTime[])ViewState["dates"]; }
			set { 
                ViewState["dates"] = value;
                if(value == null || value.Length == 0) {
                    textBoxInstance.Text = null;
                    return;
                }
                var strArray = value.Select(it => FormatDateUI(it));
                textBoxInstance.Text = string.Join(Locale.ValueSeparator, strArray);
			}
		}

        protected override eCalendarMode Mode { get { return eCalendarMode.multiple; } }

        protected override string CalendarControlID { get { return textBoxInstance.ClientID; } }

        protected override bool ControlEnableTime { get { return false; } }

        /// <summary>
        /// Parse trims this separator, so ", " is searched as ",".
        /// </summary>
        protected override string ValueConjuction { get { return Locale.ValueSeparator; } }

        public CalendarMultiDay() {
            textBoxInstance = new TextBox() { CssClass = this.CssClass, ID = "tb" };
			textBoxInstance.TextChanged += new System.EventHandler(TextBoxChanged);
		}

		protected override void CreateChildControls() {
			base.CreateChildControls();
			Controls.Add(textBoxInstance);
			if (isLbCloseInstanceInitialized) Controls.Add(lbCloseInstance);
		}

		/// <summary>
		/// The previous value is read before Dates is overwritten, so the comparison is between old
		/// and new.
		/// </summary>
		private void TextBoxChanged(object sender, EventArgs e) {
			DateTime[] dates = Parse(textBoxInstance.Text.Trim());
			DateTime[] prev = Dates;
			Dates = dates;
			if(CompareDates(prev, dates) == false) {
				DatesChanged?.Invoke(this, new DateListEventArgs(dates));
			}
		}
	}
}
