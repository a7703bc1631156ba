/*
 * Server side of a flatpickr date picker for ASP.NET Web Forms. OnInit registers the page-wide
 * scripts once per page: the locale script, a shared clear function, jQuery, the CSS and the
 * picker script. OnPreRender points the optional close label at that clear function. Render then
 * writes a script that calls flatpickr on the element named by CalendarControlID. Its options come
 * from CalendarConfigGenerator, which merges a CalendarConfig (registered under a key, or the
 * default), this control's attributed properties and the locale. Subclasses supply the mode, the
 * client element ID, the time flag and the value separator; configs live in a static, locked
 * repository shared by every instance.
 */
namespace cz.ZentaVia.Web.Controls {
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Text;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    public abstract class CalendarBase : WebControl, INamingContainer {
        /// <summary>
        /// Built only by the constructor, and only when EmptyValueAllowed is true. Subclasses add
        /// it to Controls only when isLbCloseInstanceInitialized is set, so both fields must change
        /// together.
        /// </summary>
        protected Label lbCloseInstance;
        protected bool isLbCloseInstanceInitialized;
        /// <summary>
        /// Lazily filled cache of the lookup for _localeCode. The LocaleCode setter resets it so
        /// that the next Locale access looks the code up again.
        /// </summary>
        private CalendarLocale _locale;
        private string _localeCode = "cs-cz";
        private bool _emptyValueAllowed = true;
        private string _cssUrl = "~\\css\\flatpickr-main.css";
        private string _jsUrl = "~\\js\\flatpickr.js";
        private string _disableDateFunc;
        private string _calendarConfigKey;

        /// <summary>
        /// One shared instance is returned by GetConfigDefault to every control that has no
        /// CalendarConfigKey, so changing its properties changes the output of all those controls.
        /// </summary>
        private static CalendarConfig _default = CalendarConfig.Default();
        private static Dictionary<string, CalendarConfig> _configRepository = new Dictionary<string, CalendarConfig>();

        /// <summary>
        /// CalendarConfigGenerator reads this attribute through reflection and emits "mode" only
        /// when the subclass value differs from single.
        /// </summary>
        [CalendarConfigAttribute("mode", eCalendarMode.single)]
        protected abstract eCalendarMode Mode { get; }

        [CalendarConfigAttribute("enableTime", false)]
        protected abstract bool ControlEnableTime { get; }

        /// <summary>
        /// Client ID of the element that flatpickr is attached to. The close label's clear call
        /// also targets this element.
        /// </summary>
        protected abstract string CalendarControlID { get; }

        [CalendarConfigAttribute("conjunction", ",")]
        protected abstract string ValueConjuction { get; }

        /// <summary>
        /// Returns int.MaxValue when never set. Render passes it to ValidateDates, and only an
        /// override that uses the argument turns it into a client-side limit.
        /// </summary>
        protected int MaxRange { get { return (int)(ViewState["maxRange"] ?? int.MaxValue); } set { ViewState["maxRange"] = value; } }

        public bool AutoPostBack { get { return (bool)(ViewState["autopb"] ?? false); } set { ViewState["autopb"] = value; } }

        public string CalendarConfigKey { get => _calendarConfigKey; set => _calendarConfigKey = value; }
        public string CssUrl { get => _cssUrl; set => _cssUrl = value; }
        public string JavascriptUrl { get => _jsUrl; set => _jsUrl = value; }
        /// <summary>
        /// Set this before OnInit. OnInit registers the locale script for the code current at that
        /// moment, while Render reads Locale again, so a later change would render a locale whose
        /// script was never included.
        /// </summary>
        public string LocaleCode {
            get => _localeCode;
            set {
                if (string.IsNullOrWhiteSpace(value)) throw new ArgumentException($"Locale code is missing [{value}]");
                _locale = null; 
                _localeCode = value;
            }
        }

        /// <summary>
        /// Resolves on first use through CalendarLocaleRepository, which throws for an unknown
        /// code.
        /// </summary>
        protected CalendarLocale Locale { get { EnsureLocale(); return _locale; } }		

        public bool EmptyValueAllowed {
            get => (bool)(ViewState["evenabled"] ?? true);
            set {
                _emptyValueAllowed = value;
                ViewState["evenabled"] = value;
            }
        }

        /// <summary>
        /// DateTime.MinValue means unset. The generator turns MinValue into null and drops it, so
        /// an unset limit is never emitted.
        /// </summary>
        [CalendarConfigAttribute("dateMin", null)]
        public DateTime DateMin { get { return (DateTime)(ViewState["datemin"] ?? DateTime.MinValue); } set { ViewState["datemin"] = value; } }

        /// <summary>
        /// DateTime.MinValue here means no upper limit. Parse only clamps to DateMax when it
        /// differs from MinValue.
        /// </summary>
        [CalendarConfigAttribute("dateMax", null)]
        public DateTime DateMax { get { return (DateTime)(ViewState["datemax"] ?? DateTime.MinValue); } set { ViewState["datemax"] = value; } }

        /// <summary>
        /// Emitted as a JSON-quoted string, because the attribute does not set RawValue.
        /// </summary>
        [CalendarConfigAttribute("disable", null)]
        public string DisabledDateFunction { get => _disableDateFunc; set => _disableDateFunc = value; }

        public CalendarBase() {
            if (EmptyValueAllowed) {
                lbCloseInstance = new Label() { EnableViewState = false, CssClass = "calendarclose", Text = "<i class='far fa-times'></i>" };
                isLbCloseInstanceInitialized = true;
            }
        }

        /// <summary>
        /// Adds the key or replaces the config already stored under it. The lock is needed because
        /// the dictionary is static and shared by all requests.
        /// </summary>
        public static void RegistarCalendarConfig(string key, CalendarConfig config) {
            lock (_configRepository) {
                if (_configRepository.ContainsKey(key)) {
                    _configRepository[key] = config;
                }
                else {
                    _configRepository.Add(key, config);
                }
            }
        }

        /// <summary>
        /// Render calls this whenever CalendarConfigKey is set, so an unregistered key makes
        /// rendering throw.
        /// </summary>
        public static CalendarConfig GetConfig(string key) {
            lock (_configRepository) {
                CalendarConfig config;
                if (_configRepository.TryGetValue(key, out config)) return config;
            }
            throw new ArgumentException($"Calendar config is not registered, key: [{key}]");
        }

        public static CalendarConfig GetConfigDefault() { return _default; }

        /// <summary>
        /// MinValue becomes the JS literal null. The month is shifted because JS Date months are
        /// zero-based: 5 Aug 2017 gives "new Date(2017, 7, 5)". Any time part is dropped.
        /// </summary>
        protected string FormatDateJS(DateTime date) {
            if (date == DateTime.MinValue) return "null";
            return string.Format("new Date({0}, {1}, {2})", date.Year, (date.Month - 1), date.Day);
        }

        /// <summary>
        /// Uses the locale's .NET pattern with time only if the subclass enables it. With the Czech
        /// locale and no time, 5 Aug 2017 gives "5.8.2017".
        /// </summary>
        protected string FormatDateUI(DateTime date) {
            return date.ToString(Locale.getUIFormat(ControlEnableTime));
        }

        private void EnsureLocale() {
            if (_locale != null) return;
            _locale = CalendarLocaleRepository.GetLocale(_localeCode);
        }

        /// <summary>
        /// Blank or unparseable text yields DateTime.MinValue, which the rest of the code treats as
        /// no date. The trimmed text must match the locale UI pattern exactly, and parsing uses the
        /// invariant culture.
        /// </summary>
        protected DateTime ParseDate(string value) {
            if (string.IsNullOrWhiteSpace(value)) return DateTime.MinValue;
            string formatUI = Locale.getUIFormat(ControlEnableTime);
            DateTime date;
            if (!DateTime.TryParseExact(value.Trim(), formatUI, CultureInfo.InvariantCulture, DateTimeStyles.None, out date)) return DateTime.MinValue;
            return date;
        }

        protected override void OnInit(EventArgs e) {
            base.OnInit(e);
            // The key includes the locale code, so calendars with different locales on one page
            // each get their own locale script.
            string localeKey = "locale-" + _localeCode; // v metode string.Intern nejde dat

            if (!Page.ClientScript.IsClientScriptIncludeRegistered(typeof(CalendarBase), localeKey)) {
                Page.ClientScript.RegisterClientScriptInclude(typeof(CalendarBase), localeKey, this.ResolveUrl(Locale.ScriptUrl));
            }

            // The clear function is registered once for the whole page and shared by all
            // calendars. It empties the element and then calls its onchange handler, if one
            // exists, so dependent logic sees the change.
            if (!Page.ClientScript.IsStartupScriptRegistered(typeof(CalendarBase), "clearscript")) {
                string jsContent = "\t\tfunction __im_clearCalendar(tbID) { "
                     + "\t\t\tconst el = document.getElementById(tbID); "
                     + "\t\t\tel.value = '';"
                     + "\t\t\tif (typeof(el.onchange) == 'function') el.onchange(); \t\t} ";
                Page.ClientScript.RegisterStartupScript(typeof(CalendarBase), "clearscript", jsContent, true);
            }

            // The "script" key marks that the shared assets are already registered. Only the first
            // calendar on a page registers jQuery, the CSS and the picker script; CssUrl and
            // JavascriptUrl set on later calendars are ignored.
            if (Page.ClientScript.IsClientScriptIncludeRegistered(typeof(CalendarBase), "script")) return;
            Javascript.JQuery.RegisterClientScript(Page);

            if (!string.IsNullOrEmpty(_cssUrl)) HeadLinkCss.RegisterHeadCss(_cssUrl, Page);
            Page.ClientScript.RegisterClientScriptInclude(typeof(CalendarBase), "script", this.ResolveUrl(_jsUrl));
        }

        protected override void CreateChildControls() {
            base.CreateChildControls();
        }

        protected override void OnPreRender(EventArgs e) {
            base.OnPreRender(e);
            // Done here rather than in the constructor because the child's ClientID used by
            // CalendarControlID is resolved only once the control sits in the page tree.
            if (isLbCloseInstanceInitialized) { lbCloseInstance.Attributes.Add("onclick", $"__im_clearCalendar(\"{CalendarControlID}\");"); }
        }

        /// <summary>
        /// The child controls render first and the script follows, so the target element already
        /// exists when the script runs. A disabled control gets no picker at all.
        /// </summary>
        protected override void Render(HtmlTextWriter writer) {
            base.Render(writer);
            if (!Enabled) return;

            string postbackJS = AutoPostBack ? Page.ClientScript.GetPostBackEventReference(this, string.Empty) : null;

            // An empty key uses the shared default config; any other key must have been registered
            // with RegistarCalendarConfig.
            CalendarConfig config = string.IsNullOrEmpty(_calendarConfigKey) ? GetConfigDefault() : CalendarBase.GetConfig(_calendarConfigKey);

            writer.WriteLine("<script type=\"text/javascript\">");
            writer.Write("$('#" + CalendarControlID + "').flatpickr({");
            // The generator writes "name: value" pairs joined by ", " with no trailing comma. The
            // onOpen and onClose lines below therefore start with their own comma.
            CalendarConfigGenerator.RenderConfig(this, config, Locale, ControlEnableTime, writer);
            if (postbackJS != null) {
                // Remembers on the flatpickr instance what was selected when the picker opened, so
                // that onClose can tell whether anything changed.
                writer.WriteLine(", onOpen: function(selectedDates, str, i) { i.valuesOnOpen = selectedDates; }");
                writer.WriteLine(", onClose: function(selectedDates, str, i)  " + ValidateDates(postbackJS, MaxRange));
            }

            writer.WriteLine("});");
            writer.Write("</script>");
        }

        /// <summary>
        /// Returns the body of the onClose handler. It returns early when nothing is selected or
        /// the selection equals the one stored at open (compared as JSON), and otherwise runs the
        /// postback. maxRange is not used here.
        /// </summary>
        protected virtual string ValidateDates(string postBackJS, int maxRange) {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("{");
            sb.AppendLine("if(selectedDates == null || selectedDates.length <= 0) return;");
            sb.AppendLine("if(JSON.stringify(i.valuesOnOpen) === JSON.stringify(selectedDates)) return;");
            sb.AppendLine($" {postBackJS};");
            sb.AppendLine("}");
            return sb.ToString();
        }
    }

    /// <summary>
    /// Each attribute names the flatpickr option and gives the value at which the option is left
    /// out. A new instance from the default constructor has false/0/null everywhere, so ClickOpens,
    /// the increments and the arrows differ from their attribute defaults and get emitted.
    /// </summary>
    public class CalendarConfig {
        [CalendarConfigAttribute("allowInput", false)]
        public bool AllowManualInput { get; set; }

        [CalendarConfigAttribute("appendTo", null)]
        public string AppendTo { get; set; }

        [CalendarConfigAttribute("clickOpens", true)]
        public bool ClickOpens { get; set; }

        [CalendarConfigAttribute("enableSeconds", false)]
        public bool EnableSeconds { get; set; }

        [CalendarConfigAttribute("noCalendar", false)]
        public bool NoCalendar { get; set; }

        [CalendarConfigAttribute("hourIncrement", 1)]
        public int IncrementHour { get; set; }

        [CalendarConfigAttribute("minuteIncrement", 5)]
        public int IncrementMinute { get; set; }

        [CalendarConfigAttribute("defaultHour", 12)]
        public int DefaultHour { get; set; }

        [CalendarConfigAttribute("defaultMinute", 0)]
        public int DefaultMinute { get; set; }

        [CalendarConfigAttribute("inline", false)]
        public bool Inline { get; set; }

        [CalendarConfigAttribute("nextArrow", ">")]
        public string ArrowNextHTML { get; set; }

        [CalendarConfigAttribute("prevArrow", "<")]
        public string ArrowPreviousHTML { get; set; }

        [CalendarConfigAttribute("position", eCalendarPosition.auto)]
        public eCalendarPosition Position { get; set; }

        [CalendarConfigAttribute("onChange", null)]
        public string OnChangeCallback { get; set; }

        [CalendarConfigAttribute("onClose", null)]
        public string OnCloseCallback { get; set; }

        [CalendarConfigAttribute("onOpen", null)]
        public string OnOpenCallback { get; set; }

        [CalendarConfigAttribute("onReady", null)]
        public string OnReadyCallback { get; set; }

        [CalendarConfigAttribute("shorthandCurrentMonth", false)]
        public bool ShortMonthNames { get; set; }

        [CalendarConfigAttribute("showMonths", 1)]
        public int ShowMonthsCount { get; set; }

        [CalendarConfigAttribute("static", false)]
        public bool PositionStatic { get; set; }

        [CalendarConfigAttribute("time_24hr", false)]
        public bool Time24 { get; set; }

        [CalendarConfigAttribute("weekNumbers", false)]
        public bool WeekNumbers { get; set; }

        [CalendarConfigAttribute("wrap", false)]
        public bool Wrap { get; set; }

        /// <summary>
        /// Most values here equal their attribute defaults and are therefore omitted. DefaultHour 0
        /// (attribute 12) and Time24 true (attribute false) differ, so they are always rendered as
        /// "defaultHour: 0" and "time_24hr: true".
        /// </summary>
        public static CalendarConfig Default() {
            CalendarConfig config = new CalendarConfig();
            config.ClickOpens = true;
            config.IncrementHour = 1;
            config.IncrementMinute = 5;
            config.DefaultHour = 0;
            config.ArrowNextHTML = ">";
            config.ArrowPreviousHTML = "<";
            config.Position = eCalendarPosition.auto;
            config.ShowMonthsCount = 1;
            config.Time24 = true;

            return config;
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class CalendarConfigAttribute : Attribute {
        public string Name { get; set; }
        public object DefaultValue { get; set; }
        /// <summary>
        /// When true, the generator writes value.ToString() unquoted, which makes it fit JS code
        /// such as a callback function. Nothing in the constructor sets it.
        /// </summary>
        public bool RawValue { get; set; }

        public CalendarConfigAttribute(string name, object defaultValue) {
            Name = name ?? throw new ArgumentNullException(nameof(name));
            DefaultValue = defaultValue;
        }

        /// <summary>
        /// Returns null for a property without the attribute; the generator uses that to skip the
        /// property.
        /// </summary>
        public static CalendarConfigAttribute GetAttribute(System.Reflection.PropertyInfo prop) {
            return (CalendarConfigAttribute)Attribute.GetCustomAttribute(prop, typeof(CalendarConfigAttribute));
        }
    }
}
