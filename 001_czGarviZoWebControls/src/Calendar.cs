/*
 * Date entry control built on a text box: the server keeps the date as text in the current
 * culture, can add hour and minute boxes, and builds its own validators, while the browser gets a
 * popup calendar script from embedded resources. OnInit creates the time boxes and
 * CreateChildControls adds the required and range validators. OnPreRender registers the scripts
 * and the per-control disable and change functions, and Render writes a table with the input,
 * trigger image, time boxes and validators, followed by a setup call that names those functions.
 * Several settings live in ViewState so they survive postbacks; changes reach DateChanged from the
 * time boxes or from a client postback.
 */
using System;
using System.Drawing.Design;
using System.ComponentModel;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using System.Web.UI;
using cz.belletix.util;
using System.Web.UI.Design.WebControls;
using System.Web.UI.Design;

namespace cz.GarviZo.WebControls
{
    /// <summary>
    /// Interactive calendar control allowing date (and time) entry
    /// </summary>
	public class Calendar : TextBox, ILocalizable, IPostBackEventHandler
	{
		#region Calendar spec

        #region Localization Properties

        /// <summary>
        /// Raised by TimeChanged when an hour or minute box changes, and by RaisePostBackEvent when
        /// the client calendar posts back.
        /// </summary>
        [Category("Action")]
        public event EventHandler DateChanged;

        /// <summary>
        /// Name of a client function, called without arguments on blur of the inputs and as the
        /// popup's onUpdate; it is used only when AutoPostBack is off.
        /// </summary>
        private string _clientDateChanged;

        /// <summary>
        /// Get/Set client-side JS script function running OnDateChanged event
        /// </summary>
        public string OnClientChangedFunc
        {
            get { return _clientDateChanged; }
            set { _clientDateChanged = value; }
        }

        /// <summary>
        /// datum mesice a dne v tydnu se na serveru neformatuji, jsou v nastavene kulture klientského prohlížeče
        /// </summary>
        public enum eLanguage : byte { cs, en, de, fr, it, ru, sp, sk, th, id }

        private eLanguage _language = eLanguage.cs;

        /// <summary>
        /// Get/Set calendar's language
        /// </summary>
        [DefaultValue(eLanguage.cs)]
        [Category("Localization")]
        public eLanguage Language
        {
            get
            {
                // Stored as an int. The getter unboxes to int before narrowing through byte to the
                // enum, since unboxing the object straight to eLanguage would throw.
                object o = ViewState["lang"];
                if (o != null)
                    _language = (eLanguage)(byte)(int)o;
                return _language;
            }
            set
            {
                this.ViewState["lang"] = (int)(byte)value;
                _language = value;
            }
        }

        private string _valRequired = "* požadovaná položka";

        /// <summary>
        /// Get/Set text to show when user tries to leave empty control
        /// </summary>
        [DefaultValue("* požadovaná položka")]
        [Category("Validation")]
        public string RequiredItemText
        {
            get
            {
                // A value in ViewState wins over the field, so a text set in an earlier request
                // survives postbacks; the initializer stays as the fallback. The two message
                // properties below follow the same pattern.
                object o = this.ViewState["valreq"];
                if (o != null)
                    _valRequired = (string)o;
                return _valRequired;
            }
            set
            {
                _valRequired = value;
                this.ViewState["valreq"] = value;
            }
        }

        private string _valWrongDate = "* neplatné datum";

        /// <summary>
        /// Text to show when user enters an invalid date
        /// </summary>
        [DefaultValue("* neplatné datum")]
        [Category("Validation")]
        public string WrongDateText
        {
            get
            {
                object o = this.ViewState["wrongdate"];
                if (o != null)
                    _valWrongDate = (string)o;
                return _valWrongDate;
            }
            set { _valWrongDate = value; this.ViewState["wrongdate"] = value; }
        }

        private string _valWrongTime = "* neplatný čas";

        /// <summary>
        /// Text to show when user enters an invalid time
        /// </summary>
        [DefaultValue("* neplatný čas")]
        [Category("Validation")]
        public string WrongTimeText
        {
            get
            {
                object o = this.ViewState["wrongtime"];
                if (o != null)
                    _valWrongTime = (string)o;
                return _valWrongTime;
            }
            set { _valWrongTime = value; this.ViewState["wrongtime"] = value; }
        }

        /// <summary>
        /// The three language keys are not kept in ViewState. Localize and getLanguageKeys use
        /// them, and a null or empty key skips its text.
        /// </summary>
        private string _valRequiredKey = "global|mandatoryitem";

        /// <summary>
        /// Language Key to use in current language resources
        /// </summary>
        [DefaultValue("global|mandatoryitem")]
        [Category("Localization")]
        public string RequeredItemLngKey
        {
            get { return _valRequiredKey; }
            set { _valRequiredKey = value; }
        }

        private string _valWrongDateKey = "global|wrongdate";

        /// <summary>
        /// Language Key to use in current language resources
        /// </summary>
        [DefaultValue("global|wrongdate")]
        [Category("Localization")]
        public string WrongDateLngKey
        {
            get { return _valWrongDateKey; }
            set { _valWrongDateKey = value; }
        }

        private string _valWrongTimeKey = "global|wrongtime";

        /// <summary>
        /// Language Key to use in current language resources
        /// </summary>
        [DefaultValue("global|wrongtime")]
        [Category("Localization")]
        public string WrongTimeLngKey
        {
            get { return _valWrongTimeKey; }
            set { _valWrongTimeKey = value; }
        }

        #endregion

        #region GUI Properties

        /// <summary>
        /// Horizontal padding in pixels for both the calendar image cell and the time image cell.
        /// </summary>
        private int _calendarImgPadding = 3;

        /// <summary>
        /// Get/Set calendar icon left/right padding
        /// </summary>
        [DefaultValue(3)]
        [Category("Appearance")]
        public int CalendarImgPadding
        {
            get { return _calendarImgPadding; }
            set { _calendarImgPadding = value; }
        }

        private string _calendarImg;

        /// <summary>
        /// Get/Set Url of image (arrangement) of popup calendar icon
        /// </summary>
        [UrlProperty]
        [Category("Appearance")]
        public string CalendarImgUrl
        {
            get { return _calendarImg; }
            set { _calendarImg = value; }
        }

        private string _timeImg;

        /// <summary>
        /// Get/Set Url of image which is denoting time band
        /// </summary>
        [UrlProperty]
        [Category("Appearance")]
        public string TimeImgUrl
        {
            get { return _timeImg; }
            set { _timeImg = value; }
        }

        /// <summary>
        /// Not kept in ViewState, so it must be set in markup or before OnInit, where it decides
        /// whether the time boxes are created. It also decides whether Date, DateMin and DateMax
        /// drop their time of day.
        /// </summary>
        private eDisplayMode _displayMode = eDisplayMode.Popup;

        /// <summary>
        /// Get/Set popup window displaying mode
        /// </summary>
        [DefaultValue(eDisplayMode.Popup)]
        [Category("Appearance")]
        public eDisplayMode DisplayMode
        {
            get { return _displayMode; }
            set { _displayMode = value; }
        }

        /// <summary>
        /// eDisplayMode enumeration - popup window displaying mode
        /// </summary>
        public enum eDisplayMode : byte { Popup, PopupTime }

        private bool _emptyValueAllowed = true;

        /// <summary>
        /// false if you don't want users to leave the control blank
        /// </summary>
        [DefaultValue(true)]
        [Category("Validation")]
        public bool EmptyValueAllowed
        {
            // The getter reads only ViewState, defaulting to true when nothing was set.
            get { return (bool)(this.ViewState["evenabled"] ?? true); }
            set { _emptyValueAllowed = value; this.ViewState["evenabled"] = value; }
        }

        private ValidatorDisplay _valDisplay = ValidatorDisplay.Dynamic;

        /// <summary>
        /// Get/Set the way validator messages are displayed
        /// </summary>
        [DefaultValue(ValidatorDisplay.Dynamic)]
        [Category("Validation")]
        public ValidatorDisplay ValidatorDisplayMode
        {
            get { return _valDisplay; }
            set { _valDisplay = value; }
        }

        /// <summary>
        /// These bounds mean no limit: the client disable function and the clamping in Render apply
        /// only to a DateMin or DateMax that differs from them.
        /// </summary>
        private static DateTime _minAllowedDate = new DateTime(1900, 1, 1);
        private static DateTime _maxAllowedDate = new DateTime(2099, 1, 1);

        private DateTime _dateMin = _minAllowedDate;

        /// <summary>
        /// Get/Set date lower boundary
        /// </summary>
        [DefaultValue("1.1.1900")]
        [Category("Validation")]
        public DateTime DateMin
        {
            get
            {
                if (this.ViewState["datemin"] != null)
                    _dateMin = (DateTime)this.ViewState["datemin"];
                // In Popup mode the time of day is dropped, so a DateMin of 5.3.2024 10:30 reads
                // as 5.3.2024 00:00; PopupTime keeps the time.
                return (_displayMode == eDisplayMode.Popup) ? _dateMin.Date : _dateMin;
            }
            set { _dateMin = value; this.ViewState["datemin"] = _dateMin; }
        }

        private DateTime _dateMax = _maxAllowedDate;

        /// <summary>
        /// Get/Set date upper boundary
        /// </summary>
        [DefaultValue("1.1.2099")]
        [Category("Validation")]
        public DateTime DateMax
        {
            get
            {
                if (this.ViewState["datemax"] != null)
                    _dateMax = (DateTime)this.ViewState["datemax"];
                return (_displayMode == eDisplayMode.Popup) ? _dateMax.Date : _dateMax;
            }
            set { _dateMax = value; this.ViewState["datemax"] = _dateMax; }
        }

        private string _disableDateFunc;


        /// <summary>
        /// Get/Set JS function for enabling/disabling days in calendar
        /// </summary>
        /// <remarks>Do not use this to disable date with DateMin/DateMax settings, because it is done automatically via setting DateMin and DateMax date bounderies</remarks>
        [DefaultValue(null)]
        [Category("Scripting")]
        public string DisabledDateClientFunc
        {
            // Name of a client function that takes a Date and returns true to disable that day.
            // OnPreRender either chains it after the DateMin and DateMax checks or uses it alone.
            get { return (string)this.ViewState["_ddcf"]; }
            set { this.ViewState["_ddcf"] = value; }
        }
        #endregion

        /// <summary>
        /// Whether the client-side calendar scripts are emitted
        /// </summary>
        protected bool _emitClientSideScript = true;

        #endregion

        #region DataMembers & Properties

        /// <summary>
        /// Datum zadane v kalendari
        /// </summary>
        public DateTime Date
        {
            get
            {
                // The first read caches its result in _date, and later reads return the cache even
                // if Text changes; the setter refreshes it.
                if (_date.HasValue) return _date.Value;
                if (String.IsNullOrEmpty(this.Text)) return DateTime.MinValue;
                // Parsed with the current culture, matching ToShortDateString in the setter. Text
                // that is not a date makes Parse throw, which is why Render checks with TryParse
                // before reading Date.
                DateTime dt = System.DateTime.Parse(this.Text);

                // The hour and minute boxes are created together, so one null check covers both.
                // An empty or non-numeric box counts as 0: text "5.3.2024", hour "14" and minute
                // "x" give 5.3.2024 14:00.
                if (tbHour != null)
                {
                    int hour;
                    if ((tbHour.Text.Length <= 0) || (!int.TryParse(tbHour.Text, out hour))) hour = 0;
                    int min;
                    if ((tbMin.Text.Length <= 0) || (!int.TryParse(tbMin.Text, out min))) min = 0;
                    dt = dt.AddHours(hour).AddMinutes(min);
                }

                _date = dt;
                return dt;
            }
            set
            {
                // Creates the time boxes if they don't exist yet, so the time part has boxes to go
                // into.
                EnsureCreateTimeControls();
                _date = (_displayMode == eDisplayMode.Popup) ? value.Date : value;
                // DateTime.MinValue means no date: it clears the text and both time boxes, which
                // matches the getter returning MinValue for empty text.
                if (value == DateTime.MinValue)
                {
                    this.Text = String.Empty;
                    if (tbHour != null)
                        tbHour.Text = tbMin.Text = String.Empty;
                }
                else
                {
                    this.Text = value.ToShortDateString();
                    if (tbHour != null)
                    {
                        // Two digits each, so 9:05 is written as "09" and "05".
                        tbHour.Text = value.Hour.ToString("D2");
                        tbMin.Text = value.Minute.ToString("D2");
                    }
                }
            }
        }

        public bool HasValue
        {
            // Only checks that text exists; the text may still fail to parse.
            get { return !String.IsNullOrEmpty(this.Text); }
        }

        private DateTime? _date;

        /// <summary>
        /// Date pattern in the popup script's %-token syntax, built in the constructor and passed
        /// as ifFormat and daFormat.
        /// </summary>
        private string _dateFormat;
        private TextBox tbMin;
        private TextBox tbHour;
        protected bool _isPrint;

        /// <summary>
        /// Render writes every validator listed here into the validator cell, in creation order:
        /// the minute and hour ranges, then the required check if there is one, then the date
        /// range.
        /// </summary>
        private List<WebControl> _validators = new List<WebControl>();

        public Calendar()
        {
            // Ten characters fit a four-digit year, a two-digit day and month, and two separators.
            this.MaxLength = 10;
            this.Columns = 6;
            // Turns the culture's short date pattern into popup tokens: "d.M.yyyy" lowercases to
            // "d.m.yyyy", collapses to "d.m.y" and becomes "%d.%m.%Y", while "MM/dd/yyyy" becomes
            // "%m/%d/%Y". Day and month come out as %d and %m whether the pattern uses one letter
            // or two.
            string format = System.Threading.Thread.CurrentThread.CurrentCulture.DateTimeFormat.ShortDatePattern.ToLower();
            this._dateFormat = format.Replace("dd", "d").Replace("mm", "m").Replace("yyyy", "y").Replace("yy", "y");
            this._dateFormat = this._dateFormat.Replace("y", "%Y").Replace("m", "%m").Replace("d", "%d");
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Dynamic child controls are created during init on every request, so they are in the
            // tree when view state and postback data are loaded and they keep their values.
            this.CreateTimeControls();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            EnsureCreateTimeControls();
            // In Popup mode there are no time boxes and this block is skipped.
            if (this.tbMin != null)
            {
                // The time boxes share the control's AutoPostBack setting, and a change in either
                // one raises DateChanged through TimeChanged.
                tbMin.AutoPostBack = this.AutoPostBack;
                tbHour.AutoPostBack = this.AutoPostBack;
                tbMin.TextChanged += new EventHandler(TimeChanged);
                tbHour.TextChanged += new EventHandler(TimeChanged);
            }
        }

        private void EnsureCreateTimeControls()
        {
            // Guards against adding a second pair of boxes and validators.
            if (this.tbMin != null) return;
            CreateTimeControls();
        }

        private void CreateTimeControls()
        {
            if (_displayMode != eDisplayMode.PopupTime) return;

            tbMin = new TextBox();
            // IDs derive from the control's ID, so "cal" gives "cal_tbMin" and "cal_tbHour", and
            // the range validators point at these IDs.
            tbMin.ID = this.ID + "_tbMin";
            tbMin.MaxLength = 2;
            tbMin.Columns = 2;
            tbMin.CssClass = "textbox caltime";
            tbMin.SkinID = "__notskinned__";
            this.Controls.Add(tbMin);

            tbHour = new TextBox();
            tbHour.ID = this.ID + "_tbHour";
            tbHour.MaxLength = 2;
            tbHour.Columns = 2;
            tbHour.CssClass = "textbox caltime";
            tbHour.SkinID = "__notskinned__";
            this.Controls.Add(tbHour);

            RangeValidator rvMin = new RangeValidator();
            rvMin.ControlToValidate = this.tbMin.ID;
            // The message, display mode and group are copied when the validators are made, so
            // later changes to these properties do not reach them.
            rvMin.ErrorMessage = WrongTimeText;
            rvMin.Type = ValidationDataType.Integer;
            // Minutes must be an integer from 0 to 59 and hours from 0 to 23. An empty box passes,
            // since a range validator skips empty input.
            rvMin.MinimumValue = "0";
            rvMin.MaximumValue = "59";
            rvMin.Display = ValidatorDisplayMode;
            rvMin.ValidationGroup = ValidationGroup;
            _validators.Add(rvMin);
            this.Controls.Add(rvMin);

            RangeValidator rvHour = new RangeValidator();
            rvHour.ControlToValidate = this.tbHour.ID;
            rvHour.ErrorMessage = WrongTimeText;
            rvHour.Type = ValidationDataType.Integer;
            rvHour.MinimumValue = "0";
            rvHour.MaximumValue = "23";
            rvHour.Display = ValidatorDisplayMode;
            rvHour.ValidationGroup = ValidationGroup;
            _validators.Add(rvHour);
            this.Controls.Add(rvHour);
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // A required-field check exists only when empty input is not allowed.
            if (!EmptyValueAllowed)
            {
                RequiredFieldValidator required = new RequiredFieldValidator();
                required.ControlToValidate = this.ID;
                required.Display = ValidatorDisplayMode;
                required.ErrorMessage = RequiredItemText;
                required.ValidationGroup = ValidationGroup;
                this.Controls.Add(required);
                _validators.Add(required);
            }

            // Compares the text as a date in the current culture. Both bounds pass through
            // ToShortDateString, so in PopupTime mode their time of day is dropped here.
            RangeValidator range = new RangeValidator();
            range.ControlToValidate = this.ID;
            range.ErrorMessage = WrongDateText;
            range.Type = ValidationDataType.Date;
            range.MaximumValue = DateMax.ToShortDateString();
            range.MinimumValue = DateMin.ToShortDateString();
            range.Display = ValidatorDisplayMode;
            range.ValidationGroup = ValidationGroup;
            this.Controls.Add(range);
            _validators.Add(range);
        }

        protected override void OnPreRender(EventArgs e)
        {
            // Print mode comes from the page when it implements IPrintablePage; otherwise it is
            // off.
            if (this.Page is IPrintablePage)
                _isPrint = ((IPrintablePage)this.Page).IsPrint;
            else
                _isPrint = false;
            // In print mode, or with client scripts turned off, nothing is registered and
            // _disableDateFunc stays unset.
            if ((!_isPrint) && (_emitClientSideScript))
            {
                this.Page.ClientScript.RegisterClientScriptResource(this.GetType(), "cz.GarviZo.WebControls.Resources.calendar.js");
                this.Page.ClientScript.RegisterClientScriptResource(this.GetType(), "cz.GarviZo.WebControls.Resources.calendar-setup.js");
                // The language file is named after the enum member, so Language de loads
                // calendar-de.js.
                this.Page.ClientScript.RegisterClientScriptResource(this.GetType(), String.Format("cz.GarviZo.WebControls.Resources.calendar-{0}.js", this.Language));

                // A per-control disable function is generated only when a bound is narrower than
                // the defaults. Otherwise a DisabledDateClientFunc, if set, is used directly.
                if ((this.DateMax < _maxAllowedDate) | (this.DateMin > _minAllowedDate))
                {
                    // The keys and the function name derive from ClientID, so each calendar on a
                    // page gets its own function, registered once.
                    string validationKey = this.ClientID + "_validationFunc";
                    _disableDateFunc = this.ClientID + "_datedis";
                    if (!this.Page.ClientScript.IsClientScriptBlockRegistered(validationKey))
                    {
                        string script = "function " + _disableDateFunc + "(d) {";
                        if (DateMax < _maxAllowedDate)
                        {
                            // Days from the day after DateMax are disabled: DateMax 15.3.2024
                            // gives new Date('2024/3/16') and disables every day from the 16th on.
                            DateTime max = _dateMax.AddDays(1);
                            script += string.Format("maxd=new Date('{0}/{1}/{2}');if(d >= maxd) return true;", max.Year, max.Month, max.Day);
                        }
                        if (DateMin > _minAllowedDate)
                        {
                            // Days strictly before DateMin are disabled, so DateMin itself stays
                            // selectable.
                            script += string.Format("mind=new Date('{0}/{1}/{2}');if(d < mind) return true;", _dateMin.Year, _dateMin.Month, _dateMin.Day);
                        }
                        // Days within the bounds are then left to the user's function, or allowed
                        // when none is set.
                        if (!String.IsNullOrEmpty(DisabledDateClientFunc))
                        {
                            script = script + " return " + this.DisabledDateClientFunc + "(d); }";
                        }
                        else
                        {
                            script += "return false; }";
                        }
                        this.Page.ClientScript.RegisterClientScriptBlock(typeof(ClientScriptNS), validationKey, script, true);
                    }
                }
                else if (!String.IsNullOrEmpty(DisabledDateClientFunc))
                    _disableDateFunc = DisabledDateClientFunc;

                if (AutoPostBack)
                {
                    string changedFunc = this.ClientID + "_changedFunc";
                    if (!this.Page.ClientScript.IsClientScriptBlockRegistered(changedFunc))
                    {
                        // Defines "<ClientID>_changed(cal)", which posts back to this control with
                        // the argument "date" and validates the group when CausesValidation is
                        // set. Render passes it as onUpdate, and the postback arrives in
                        // RaisePostBackEvent.
                        PostBackOptions opts = new PostBackOptions(this, "date");
                        opts.AutoPostBack = true;
                        opts.PerformValidation = this.CausesValidation;
                        opts.ValidationGroup = ValidationGroup;
                        string caller = string.Format("function {0}_changed(cal) {{ {1} }} ", this.ClientID, this.Page.ClientScript.GetPostBackEventReference(opts));
                        this.Page.ClientScript.RegisterClientScriptBlock(typeof(ClientScriptNS), changedFunc, caller, true);
                    }
                }
            }
            base.OnPreRender(e);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            if (_isPrint)
            {
                // Print output is only the date, in the culture's short format, inside a span with
                // the control's class; no input is written.
                writer.Write("<span class=\"{0}\">{1:d}</span>", this.CssClass, this.Date);
                return;
            }
            
            writer.Write("<table cellpadding=\"0\" cellspacing=\"0\" border=\"0\" class=\"{0}\"><tr valign=\"middle\"><td class=\"caltddl\" style=\"padding:0;\">", this.CssClass);

            string cssClass = this.CssClass;
            // The outer table keeps the control's class while the input is written with "textbox";
            // the original class is restored right after base.Render.
            this.CssClass = "textbox";
            // Clamping runs for parseable text, or for empty text when a value is required. Empty
            // text reads as MinValue, so with DateMin 1.1.2020 and EmptyValueAllowed false the box
            // is filled with 1.1.2020.
            if ((HasValue && DateTime.TryParse(this.Text, out _)) || (!HasValue && !EmptyValueAllowed))
            {
                DateTime d = Date;
                // Assigning Date rewrites the text and the time boxes. Each bound is checked only
                // when it differs from its default.
                if (DateMin != _minAllowedDate) if (d < DateMin) Date = DateMin;
                if (DateMax != _maxAllowedDate) if (d > DateMax) Date = DateMax;
            }
            // The client change function is hooked to blur only without AutoPostBack; with
            // AutoPostBack the generated postback function is used instead.
            bool changed = (!AutoPostBack && !String.IsNullOrEmpty(_clientDateChanged));
            // AddAttribute applies to the next tag written, here the input from base.Render.
            if (changed) writer.AddAttribute("onblur", _clientDateChanged + "();");
            writer.AddAttribute("style", "text-align: center;");
            
            base.Render(writer);
            this.CssClass = cssClass;

            writer.Write("</td>");
            // A disabled control gets no trigger image, validators or setup script, leaving only
            // the input and any time boxes.
            if (this.Enabled)
            {
                // The image id "<ClientID>_trg" is the button that the setup script below attaches
                // the popup to.
                writer.Write(
                    "<td class=\"caltddr\" style=\"padding:0px {1}px;\"><img id=\"{2}_trg\" src=\"{0}\" style=\"cursor:pointer\" alt=\"\" /></td>",
                    !String.IsNullOrEmpty(_calendarImg) ? this.ResolveUrl(_calendarImg) : "",
                    _calendarImgPadding,
                    this.ClientID
                    );
            }


            if (DisplayMode == eDisplayMode.PopupTime)
            {
                writer.Write("<td class=\"caltddtm\"></td>");
                writer.Write("<td class=\"caltdth\">");
                // The blur attribute is added just before each time box, so it lands on that box's
                // input.
                if (changed && this.Enabled) writer.AddAttribute("onblur", _clientDateChanged + "();");
                tbHour.RenderControl(writer);
                writer.Write("</td><td class=\"caltm\">:</td><td class=\"caltdtm\">");
                if (changed && this.Enabled) writer.AddAttribute("onblur", _clientDateChanged + "();");
                tbMin.RenderControl(writer);
                writer.Write("</td>");
                if (!String.IsNullOrEmpty(_timeImg) && this.Enabled)
                    writer.Write("<td style=\"padding:0px {1}px;\"><img src=\"{0}\" style=\"cursor:pointer\" alt=\"\" /></td>", this.ResolveUrl(_timeImg), _calendarImgPadding);
            }

            // The validators are written here explicitly, in their own cell after the inputs.
            if ((_validators.Count > 0) && (this.Enabled))
            {
                writer.Write("<td class=\"calval\">");
                foreach (WebControl ctl in _validators)
                    ctl.RenderControl(writer);
                writer.Write("</td>");
            }
            writer.Write("</tr></table>");

            if (this.Enabled)
            {
                writer.WriteLine("<script type=\"text/javascript\" language=\"javascript\">");
                writer.WriteLine("<!--");
                writer.Write("Calendar.setup({");
                // inputField and button tie the popup to the text box and the trigger image by
                // client id.
                writer.Write("inputField:\"{0}\",button:\"{0}_trg\",electric:\"false\",cache:\"true\",align:\"bl\", showOthers: \"true\"", ClientID);
                writer.Write(", ifFormat: \"{0}\", daFormat: \"{0}\"", _dateFormat);
                if (!String.IsNullOrEmpty(this._disableDateFunc)) writer.Write(",disableFunc: " + this._disableDateFunc);
                // With AutoPostBack the generated postback function takes onUpdate, and the client
                // change function is not used.
                if (AutoPostBack)
                    writer.Write(", onUpdate: {0}_changed ", ClientID);
                else if (!string.IsNullOrEmpty(_clientDateChanged))
                    writer.Write(", onUpdate: " + _clientDateChanged);
                writer.WriteLine("});");
                writer.WriteLine("-->");
                writer.Write("</script>");
            }
        }

        /// <summary>
        /// Each time box raises TextChanged on its own, so changing both hour and minute raises
        /// DateChanged twice in one postback.
        /// </summary>
        private void TimeChanged(object sender, EventArgs e)
        {
            OnDateChanged();
        }

        private void OnDateChanged()
        {
            if (DateChanged != null)
                DateChanged(this, EventArgs.Empty);
        }

        #endregion

        #region ILocalizable implementation

        public void Localize(belletix.util.ILocalizationContext lng, string section)
        {
            string lngStr = lng.LanguageCodeISO;
            // The language's ISO code must equal an eLanguage member name, case included, or
            // Enum.Parse throws. Texts are fetched from the given section only for non-empty keys,
            // and setting them also stores them in ViewState.
            this.Language = (eLanguage)Enum.Parse(typeof(eLanguage), lngStr);
            if (!string.IsNullOrEmpty(this._valRequiredKey)) this.RequiredItemText = lng.GetText(section, this._valRequiredKey);
            if (!string.IsNullOrEmpty(this._valWrongDateKey)) this.WrongDateText = lng.GetText(section, this._valWrongDateKey);
            if (!string.IsNullOrEmpty(this._valWrongTimeKey)) this.WrongTimeText = lng.GetText(section, this._valWrongTimeKey);
        }

        /// <summary>
        /// Adds each non-empty key paired with the text currently in effect.
        /// </summary>
        public void getLanguageKeys(LanguageKeyList list)
        {
            if (!string.IsNullOrEmpty(this._valWrongDateKey)) list.Add(this._valWrongDateKey, this.WrongDateText);
            if (!string.IsNullOrEmpty(this._valRequiredKey)) list.Add(this._valRequiredKey, this.RequiredItemText);
            if (!string.IsNullOrEmpty(this._valWrongTimeKey)) list.Add(this._valWrongTimeKey, this.WrongTimeText);
        }

        #endregion

        #region IPostBackEventHandler implementation

        /// <summary>
        /// Any postback aimed at this control raises DateChanged, whatever the argument.
        /// </summary>
        public void RaisePostBackEvent(string eventArgument)
        {
            OnDateChanged();
        }

        #endregion
    }
}
