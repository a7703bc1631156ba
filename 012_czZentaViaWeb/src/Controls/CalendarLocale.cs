/*
 * CalendarLocale pairs flatpickr format tokens (JS), used by the picker, with .NET patterns (UI),
 * used to format and parse on the server. Each pair has a date-only and a date-with-time variant.
 * It also carries the locale script URL, the JS identifier of the locale object, and the
 * separators that the range and multi-day controls use. CalendarLocaleRepository is a static,
 * locked map from lower-cased codes to locales, prefilled at type load and extendable through
 * AddLocale. Each JS/UI pair must describe the same layout, because the browser writes text in the
 * JS format and ParseDate reads it back with the UI pattern.
 */
namespace cz.ZentaVia.Web.Controls {
    using System;
    using System.Collections.Generic;

    public class CalendarLocale {
        public string DateFormatJS { get; set; }
        public string DateTimeFormatJS { get; set; }
        public string DateFormatUI { get; set; }
        public string DateTimeFormatUI { get; set; }
        public string ScriptUrl { get; set; }
        public string ScriptLocaleProperty { get; set; }
        /// <summary>
        /// CalendarRange uses this as its conjunction and to join its two ends; CalendarMultiDay
        /// uses ValueSeparator instead. Parse trims whatever separator it is given, so " - " is
        /// searched as "-".
        /// </summary>
        public string RangeSeparator { get; set; }
        public string ValueSeparator { get; set; }  

       /// <summary>
       /// Picks the flatpickr format; time-enabled calendars get DateTimeFormatJS.
       /// </summary>
       public string getControlJSFormat(bool indludeTime) {
            return indludeTime ? DateTimeFormatJS : DateFormatJS;
        }

        public string getUIFormat(bool includeTime) {
            return includeTime ? DateTimeFormatUI : DateFormatUI;
        }

        public CalendarLocale() {
            RangeSeparator = " - ";
            ValueSeparator = ", ";
        }

        public static CalendarLocale Czech() {
            CalendarLocale loc = new CalendarLocale();
            // In flatpickr tokens d and m are zero-padded day and month, Y is the four-digit year,
            // and H:i is 24-hour time. So 5 Aug 2017 shows as 05.08.2017.
            loc.DateFormatJS = "d.m.Y";
            loc.DateTimeFormatJS = "d.m.Y H:i";
            loc.DateFormatUI = "d.M.yyyy";
            loc.DateTimeFormatUI = "d.M.yyyy HH:mm";
            loc.ScriptUrl = "~\\js\\flatpickr-cs.js";
            loc.ScriptLocaleProperty = "flatpiker_czech";           
            return loc;
        }

        public static CalendarLocale Slovak() {
            CalendarLocale loc = new CalendarLocale();
            loc.DateFormatJS = "d.m.Y";
            loc.DateTimeFormatJS = "d.m.Y H:i";
            loc.DateFormatUI = "d.M.yyyy";
            loc.DateTimeFormatUI = "d.M.yyyy HH:mm";
            loc.ScriptUrl = "~\\js\\flatpickr-sk.js";
            loc.ScriptLocaleProperty = "flatpiker_slovak";
            return loc;
        }

        public static CalendarLocale German() {
            CalendarLocale loc = new CalendarLocale();
            loc.DateFormatJS = "d.m.Y";
            loc.DateTimeFormatJS = "d.m.Y H:i";
            loc.DateFormatUI = "d.M.yyyy";
            loc.DateTimeFormatUI = "d.M.yyyy HH:mm";
            loc.ScriptUrl = "~\\js\\flatpickr-de.js";
            loc.ScriptLocaleProperty = "flatpiker_german";
            return loc;
        }

        public static CalendarLocale Russian() {
            CalendarLocale loc = new CalendarLocale();
            loc.DateFormatJS = "d.m.Y";
            loc.DateTimeFormatJS = "d.m.Y H:i";
            loc.DateFormatUI = "d.M.yyyy";
            loc.DateTimeFormatUI = "d.M.yyyy HH:mm";
            loc.ScriptUrl = "~\\js\\flatpickr-ru.js";
            loc.ScriptLocaleProperty = "flatpiker_russian";
            return loc;
        }

        public static CalendarLocale English() {
            CalendarLocale loc = new CalendarLocale();
            // Month comes first, matching the M.d.yyyy UI pattern below. This locale is registered
            // under en-gb.
            loc.DateFormatJS = "m.d.Y";
            loc.DateTimeFormatJS = "m.d.Y H:i";
            loc.DateFormatUI = "M.d.yyyy";
            loc.DateTimeFormatUI = "M.d.yyyy HH:mm";
            loc.ScriptUrl = "~\\js\\flatpickr-en.js";
            loc.ScriptLocaleProperty = "flatpiker_english";
            return loc;
        }        
    }

    public static class CalendarLocaleRepository {
        private static Dictionary<string, CalendarLocale> _knownLocales;

        static CalendarLocaleRepository() {
            _knownLocales = new Dictionary<string, CalendarLocale>();
            _knownLocales.Add("cs-cz", CalendarLocale.Czech());
            _knownLocales.Add("sk-sk", CalendarLocale.Slovak());
            // Both codes get the German layout, each through a separate call to German(), so they
            // are distinct instances.
            _knownLocales.Add("de-ge", CalendarLocale.German());
            _knownLocales.Add("de-de", CalendarLocale.German());
            _knownLocales.Add("ru-ru", CalendarLocale.Russian());
            _knownLocales.Add("en-gb", CalendarLocale.English());
        }

        /// <summary>
        /// The code is lower-cased, so lookups are case-insensitive. An existing code is
        /// overwritten, and a null code or locale throws.
        /// </summary>
        public static void AddLocale(string code, CalendarLocale locale) {
            if (locale == null) throw new ArgumentNullException(nameof(locale));
            if ((code = code?.ToLower()) == null) throw new ArgumentNullException(nameof(code));

            lock (_knownLocales) {
                if (_knownLocales.ContainsKey(code)) {
                    _knownLocales[code] = locale;
                }else {
                    _knownLocales.Add(code, locale);
                }
            }
        }

        /// <summary>
        /// CalendarBase reaches this through Locale. An unknown code throws ArgumentException at
        /// the control's OnInit.
        /// </summary>
        internal static CalendarLocale GetLocale(string localeCode) {
            if (string.IsNullOrWhiteSpace(localeCode)) throw new ArgumentException($"Locale code is missing");
            localeCode = localeCode.ToLower();
            lock (_knownLocales) {
                if(!_knownLocales.ContainsKey(localeCode)) throw new ArgumentException($"Unknown locale code: [{localeCode}]");
                return _knownLocales[localeCode];
            }
        }   
    }
}
