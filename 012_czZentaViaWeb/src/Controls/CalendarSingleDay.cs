/*
 * Wraps one text box as a single-date calendar. The selected date is kept in view state and copied
 * into the box as formatted text. On postback, the text the user typed is parsed back into a date,
 * and DateChanged is raised only when that date differs from the stored one.
 */
namespace cz.ZentaVia.Web.Controls;

using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using cz.ZentaVia.Core;

public class CalendarSingleDay : CalendarBase
{
    protected TextBox textBoxInstance;

    public event EventHandler<DateEventArgs> DateChanged;

    public DateTime Date
    {
        // DateTime.MinValue means no date: the getter returns it when nothing is stored, and the
        // setter then clears the box instead of formatting the value.
        get => (DateTime)(ViewState["date"] ?? DateTime.MinValue);

        set
        {
            ViewState["date"] = value;
            if (value == DateTime.MinValue)
                textBoxInstance.Text = null;
            else
                textBoxInstance.Text = FormatDateUI(value);
        }
    }

    public bool EnableTime { get; set; }

    protected override eCalendarMode Mode => eCalendarMode.single;

    protected override string CalendarControlID => textBoxInstance.ClientID;

    protected override bool ControlEnableTime => EnableTime;

    protected override string ValueConjuction => ", ";

    public CalendarSingleDay()
    {
        textBoxInstance = new TextBox() { CssClass = CssClass, ID = "tb" };
        textBoxInstance.TextChanged += TextBoxChanged;
    }

    protected override void CreateChildControls()
    {
        base.CreateChildControls();

        Controls.Add(textBoxInstance);
        if (isLbCloseInstanceInitialized)
            Controls.Add(lbCloseInstance);
    }

    private void TextBoxChanged(object sender, EventArgs e)
    {
        DateTime newDate = ParseDate(textBoxInstance.Text);
        DateTime oldDate = Date;
        // Assigning through Date stores the parsed value and rewrites the box with its formatted
        // text, so the old value must be read first for the comparison below.
        Date = newDate;
        if (newDate != oldDate)
            DateChanged?.Invoke(this, new DateEventArgs(newDate));
    }
}
