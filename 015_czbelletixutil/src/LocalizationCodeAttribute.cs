/*
 * Attaches a localization code, and optionally a section, to an enum member, and reads it back
 * from an enum value through reflection.
 */
using System;
using System.Reflection;

namespace cz.belletix.util
{
    [AttributeUsage(AttributeTargets.Field)]
    public class LocalizationCodeAttribute : Attribute
    {
        public string Section { get; set; }

        public string Code { get; set; }

        public LocalizationCodeAttribute(string code)
        {
            Code = code;
            Section = null;
        }

        public LocalizationCodeAttribute(string section, string code)
        {
            Section = section;
            Code = code;
        }

        /// <summary>
        /// The field is found by the name ToString returns, so value must equal one declared
        /// member. Returns null when that member has no attribute.
        /// </summary>
        public static LocalizationCodeAttribute GetCode(Enum value)
        {
            FieldInfo fi = value.GetType().GetField(value.ToString());
            LocalizationCodeAttribute[] attributes = (LocalizationCodeAttribute[])fi.GetCustomAttributes(typeof(LocalizationCodeAttribute), false);
            if (attributes.Length == 0)
                return null;
            else if (attributes.Length > 1)
                throw new ArgumentException("Value defines more than one LocalizationCode attribute, value: " + value, "value");
            else
                return attributes[0];
        }
    }
}
