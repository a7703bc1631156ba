/*
 * Turns the CalendarConfigAttribute-marked properties of CalendarConfig and CalendarBase into
 * flatpickr option text. The static constructor reflects both types once and caches the
 * attribute/property pairs. RenderConfig then renders the config's properties, then the control's
 * properties, then dateFormat and locale from CalendarLocale, all joined by ", ". A property is
 * left out when its value equals the attribute default or renders to null or empty.
 */
namespace cz.ZentaVia.Web.Controls {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Web;
    using System.Web.UI;

    public static class CalendarConfigGenerator {
        /// <summary>
        /// Reflected on CalendarBase itself, so the list includes its protected abstract
        /// properties. GetValue on a subclass instance runs the overriding getter.
        /// </summary>
        private static KeyValuePair<CalendarConfigAttribute, PropertyInfo>[] _calendarProperties;
        private static KeyValuePair<CalendarConfigAttribute, PropertyInfo>[] _configProperties;

        /// <summary>
        /// If either type has no mapped property, ReflectConfigProperties throws. The failure then
        /// surfaces as a TypeInitializationException on the first use of this class.
        /// </summary>
        static CalendarConfigGenerator() {
            _calendarProperties = ReflectConfigProperties(typeof(CalendarBase));
            _configProperties = ReflectConfigProperties(typeof(CalendarConfig));
        }

        private static KeyValuePair<CalendarConfigAttribute, PropertyInfo>[] ReflectConfigProperties(Type t) {
            PropertyInfo[] properties = t.GetProperties(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
            if (properties == null || properties.Length == 0) throw new ArgumentException("Object don't expose any accessible properties, type: " + t);

            List<KeyValuePair<CalendarConfigAttribute, PropertyInfo>> attrs = new List<KeyValuePair<CalendarConfigAttribute, PropertyInfo>>();
            for (int i = 0; i < properties.Length; i++) {
                CalendarConfigAttribute attr = CalendarConfigAttribute.GetAttribute(properties[i]);
                if (attr != null) {
                    attrs.Add(new KeyValuePair<CalendarConfigAttribute, PropertyInfo>(attr, properties[i]));
                }
            }

            if (attrs.Count <= 0) throw new ArgumentException("Object don't expose any property mapping, type: " + t);
            return attrs.ToArray();
        }

        /// <summary>
        /// The order is config options, then control options, then locale. The dateFormat and
        /// locale entries are always added, so the output is never empty.
        /// </summary>
        public static void RenderConfig(CalendarBase instance, CalendarConfig config, CalendarLocale locale, bool timeEnabled, HtmlTextWriter html) {
            List<string> result = new List<string>(); 

            RenderProperties(config, _configProperties, result);
            RenderProperties(instance, _calendarProperties, result);
            RenderLocale(locale, timeEnabled, result);

            if (result.Count <= 0) return;
            html.Write(string.Join(", ", result));
        }

        private static void RenderLocale(CalendarLocale locale, bool timeEnabled, List<string> values) {
            string dateFormat = locale.getControlJSFormat(timeEnabled);
            // The format is placed in single quotes without encoding, and the locale property goes
            // out raw as a JS identifier such as flatpiker_czech.
            values.Add($"dateFormat: '{dateFormat}'");
            values.Add("locale: " + locale.ScriptLocaleProperty);
        }

        private static void RenderProperties(object o, KeyValuePair<CalendarConfigAttribute, PropertyInfo>[] bindings, List<string> values) {
            for (int i = 0; i < bindings.Length; i++) {
                KeyValuePair<CalendarConfigAttribute, PropertyInfo> property = bindings[i];
                object val = property.Value.GetValue(o);
                // Comparison uses Equals on boxed values, so a default must have the property's
                // exact type. For example, IncrementMinute 5 equals the int default 5 and is
                // omitted, while 10 becomes "minuteIncrement: 10".
                if (CompareObjectValue(val, property.Key.DefaultValue) == false) { // Pokud chce uzivatel renderovat vychozi ciselnou hodnotu, myslim ze staci DefaultValue = null,
                    var stringValue = RenderPropertyValue(val, property);          // po prevodu na string se to splne s temi vychozimi konstantami do js
                    if (string.IsNullOrEmpty(stringValue) == false) values.Add(property.Key.Name + ": " + stringValue);
                }
            }
        }

        private static string RenderPropertyValue(object value, KeyValuePair<CalendarConfigAttribute, PropertyInfo> binding) {
            // Reached only when the attribute default is non-null. For example, ArrowNextHTML set
            // to null against the default ">" yields "nextArrow: null".
            if (value == null) return "null";

            if (binding.Key.RawValue) return value.ToString();

            Type t = binding.Value.PropertyType;
            // Strings and enum names are JSON-quoted with escaping. Position auto becomes
            // "position: \"auto\"".
            if (t == typeof(string)) return HttpUtility.JavaScriptStringEncode(Convert.ToString(value), true);
            if (t == typeof(bool)) return (bool)value ? "true" : "false";
            if (t == typeof(DateTime)) {
                var d = (DateTime)value;
                // An unset date renders as null, which the caller drops instead of emitting.
                if (d == DateTime.MinValue) return null;
                return string.Format("new Date({0}, {1}, {2})", d.Year, (d.Month - 1), d.Day);
            }
            if (t.IsEnum) return HttpUtility.JavaScriptStringEncode(Convert.ToString(value), true);
            return value.ToString();
        }

        internal static bool CompareObjectValue(object o1, object o2) {
            if (o1 == null && o2 == null) return true;
            if (o1 != null && o2 != null) return o1.Equals(o2);
            return false;
        }
    }
}
