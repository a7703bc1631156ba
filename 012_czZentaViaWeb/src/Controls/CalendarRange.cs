/*
 * Picker for a date range. DateFrom and DateTo are stored in ViewState, and each setter rebuilds
 * the text box as "from - to" using the locale RangeSeparator. On postback, TextChanged parses the
 * text and takes the earliest and latest dates as the ends, raising DatesChanged if either end
 * moved. The ValidateDates override adds client checks before the postback: both ends must be set
 * and different, within MaxRange days, and not in the future.
 */
namespace cz.ZentaVia.Web.Controls {
    using cz.ZentaVia.Core;
    using System;
    using System.Text;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    public class CalendarRange : CalendarMultiDayBase {
        protected TextBox textBoxInstance;

        public event EventHandler<DateRangeEventArgs> DatesChanged;

		/// <summary>
		/// Makes the protected base property public; both read and write the same ViewState entry.
		/// </summary>
		public new int MaxRange { get { return base.MaxRange; } set { base.MaxRange = value; } }

		public DateTime DateFrom {
			get { return (DateTime)(ViewState["datef"] ?? DateTime.MinValue); }
			set { ViewState["datef"] = value; SetControlValue(); }
		}

		public DateTime DateTo {
			get { return (DateTime)(ViewState["datet"] ?? DateTime.MinValue); }
			set { ViewState["datet"] = value; SetControlValue(); }
		}

		/// <summary>
		/// If only one end is set, the box shows just that date and no separator.
		/// </summary>
		private void SetControlValue() {
			// Nastavit hodnotu v JS date pickeru je zverstvo jako prace s mesici, ktere jsou zero-based.
			if (DateFrom == DateTime.MinValue && DateTo == DateTime.MinValue) { textBoxInstance.Text = null; return; }
			if (DateFrom == DateTime.MinValue) { textBoxInstance.Text = FormatDateUI(DateTo); return; }
			if (DateTo == DateTime.MinValue) { textBoxInstance.Text = FormatDateUI(DateFrom); return; }

			textBoxInstance.Text = FormatDateUI(DateFrom) + Locale.RangeSeparator + FormatDateUI(DateTo);
		}

        protected override eCalendarMode Mode { get { return eCalendarMode.range; } }

        protected override string CalendarControlID { get { return textBoxInstance.ClientID; } }

        protected override bool ControlEnableTime { get { return false; } }

        protected override string ValueConjuction { get { return Locale.RangeSeparator; } }

        public CalendarRange() {
            textBoxInstance = new TextBox() { CssClass = this.CssClass, ID = "tb" };
			textBoxInstance.TextChanged += new System.EventHandler(TextBoxChanged);
		}

		protected override void CreateChildControls() {
			base.CreateChildControls();
			Controls.Add(textBoxInstance);
			if (isLbCloseInstanceInitialized) Controls.Add(lbCloseInstance);
		}

		/// <summary>
		/// With the " - " separator the conjunction is "-", so "1.8.2017 - 5.8.2017" splits into
		/// two pieces that ParseDate trims. Parse returns them sorted, so index 0 is 1 Aug and the
		/// last is 5 Aug. A single date sets both ends to that date.
		/// </summary>
		private void TextBoxChanged(object sender, EventArgs e) {
			DateTime[] range = Parse(textBoxInstance.Text.Trim());

			DateTime dateFrom = DateFrom; DateTime dateTo = DateTo;
			if (range == null || range.Length == 0) { DateTo = DateTime.MinValue; DateFrom = DateTime.MinValue; } 
			else { DateFrom = range[0]; DateTo = range[range.Length - 1]; }

			// Compares against the ends captured before the setters ran.
			if (dateFrom != DateFrom || dateTo != DateTo) DatesChanged?.Invoke(this, new DateRangeEventArgs(DateFrom, DateTo));
		}


        protected override string ValidateDates(string postBackJS, int maxRange) {
            StringBuilder sb = new StringBuilder(); 

            sb.AppendLine("{");
            sb.AppendLine("if(selectedDates == null || selectedDates.length <= 0) return;");
            sb.AppendLine("if(JSON.stringify(i.valuesOnOpen) === JSON.stringify(selectedDates)) return;");

            sb.AppendLine("\tif(selectedDates[0] === undefined || selectedDates[1] === undefined || selectedDates[0].getTime() === selectedDates[1].getTime()) return;");
            sb.AppendLine("\tvar today = new Date().getTime();");
            // The span in days: 1 Aug to 8 Aug gives 7. With MaxRange 7 that passes, while 9 Aug
            // (8 days) raises the alert. An unset MaxRange writes 2147483647 into the script.
            sb.AppendLine("\tvar diff = (selectedDates[1].getTime() - selectedDates[0].getTime()) / (1000 * 3600 * 24);");
            sb.AppendLine($"\tif (diff > {maxRange}) {{ alert('Date range cannot exceed {maxRange} days'); return; }}");
            // The check uses the browser clock, so a range ending later today also counts as
            // future.
            sb.AppendLine("\tif (selectedDates[0].getTime() > today || selectedDates[1].getTime() > today) { alert('Date cannot go to future'); return; }");

            sb.AppendLine($" {postBackJS};");
            sb.AppendLine("}");
            return sb.ToString();
        }
    }

}
