using System;
using System.Globalization;
using System.Linq;

namespace cz.ZentaVia.Components.PassportHIDReader.Helpers
{
    public static class ParserHelper
	{
        /// <summary>
        /// Expects exactly six ASCII digits; anything else throws ApplicationException. Null input
        /// is not checked before reading Length.
        /// </summary>
        public static DateTime ParseBirthDateyyMMdd(string data)
        {

            if ((data.Length != 6) || !(data.All(c => c >= '0' && c <= '9')))
            {
                throw new ApplicationException("Invalid string for BirthDate (yyMMdd) parsing: " + data);
            };

            var year = int.Parse(data.Substring(0, 2));
            var currentYear = DateTime.Now.Year;
            // Two-digit years above this year's last two digits go to 1900s: in 2025,
            // "260101" becomes 1926, "250101" becomes 2025.
            if (year > currentYear % 100)
            {
                data = "19" + data;
            }
            else
            {
                data = "20" + data;
            }

            // Impossible month or day values still throw FormatException here.
            return DateTime.ParseExact(data, "yyyyMMdd", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Reads an expiry date whose format starts with a two-digit year ("yyMMdd", "yyMM") as 20yy;
        /// "yy" alone would follow the calendar's cutoff (2029) and make years 30 and above 19xx.
        /// </summary>
        public static DateTime ParseExpiry(string data, string format)
        {
            return DateTime.ParseExact("20" + data, "yy" + format, CultureInfo.InvariantCulture);
        }

        public static bool TryParseExpiry(string data, string format, out DateTime expiry)
        {
            return DateTime.TryParseExact("20" + data, "yy" + format, CultureInfo.InvariantCulture, DateTimeStyles.None, out expiry);
        }
	}
}
