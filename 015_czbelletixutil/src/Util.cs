/*
 * Static helpers for the rest of the library: currency formatting for plain text and HTML, hex and
 * URL-safe Base64 encoding with optional run-length packing, tolerant conversion of loosely typed
 * or database values, DataTable filtering, deletion and de-duplication, enum translation lookups,
 * and email and IPv4 checks. Most conversions either catch failures and return a caller's default,
 * or treat null and DBNull alike as missing. Money text flows from ConvertToMoneyWeb to
 * ConvertToMoney, and from there into a GetCurrencySymbol overload and FormatCurrency, so symbol
 * choice and placement are decided only in those methods. The only shared state is the two regular
 * expressions built once when the class loads.
 */
using System;
using System.Text;
using System.Data;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace cz.belletix.util
{
	public class Util
	{
        private static Regex _mailRegEx = new Regex(@"^([0-9a-zA-Z]([-.\w]*[0-9a-zA-Z])*@([0-9a-zA-Z][-\w]*[0-9a-zA-Z]\.)+[a-zA-Z]{2,9})$", RegexOptions.Singleline);
        private static Regex _ipAddressRegEx = new Regex(@"^((\d|[1-9]\d|1\d\d|2([0-4]\d|5[0-5]))\.(\d|[1-9]\d|1\d\d|2([0-4]\d|5[0-5]))\.(\d|[1-9]\d|1\d\d|2([0-4]\d|5[0-5]))\.(\d|[1-9]\d|1\d\d|2([0-4]\d|5[0-5]))(;\n|;?))*$", RegexOptions.Singleline);

        /// <summary>
        /// Matching ignores case; null or empty maps to the empty member, and any code not listed
        /// maps to the enum's zero value.
        /// </summary>
        private static eDefinedCurrencies GetCurrency(string currencyCode)
        {
            if (String.IsNullOrEmpty(currencyCode)) { return eDefinedCurrencies.empty; }
            switch (currencyCode.ToLower())
            {
                case "czk": return eDefinedCurrencies.czk;
                case "eur": return eDefinedCurrencies.eur;
                case "usd": return eDefinedCurrencies.usd;
                case "gbp": return eDefinedCurrencies.gbp;
                case "lkr": return eDefinedCurrencies.lkr;
                case "tzs": return eDefinedCurrencies.tzs;
                default: return default(eDefinedCurrencies);
            }
        }

        //https://en.wikipedia.org/wiki/Unicode_currency_symbols
        public static string GetCurrencySymbol(string currencyCode)
        {
            // Null or empty yields an empty string, which FormatCurrency then treats as "no
            // symbol" and prints the bare number.
            if (String.IsNullOrEmpty(currencyCode)) { return String.Empty; }
            switch (currencyCode.ToLower())
            {
                case "czk": return "Kč";
                case "eur": return "€"; //'€' Euro currency sign; HTML: &euro; or &#8364;.
                case "usd": return "$";
                case "gbp": return "£"; //'£' British Pound Sign; &pound; or &#163
                // Unknown codes pass through in upper case, so "lkr" becomes "LKR" and is shown
                // like a symbol.
                default: return currencyCode.ToUpper();
            };
        }

        /// <summary>
        /// Returns Currency symbol.
        /// </summary>
        /// <param name="currency">eDefinedCurrencies</param>
        /// <returns>string with currency symbol.</returns>
        public static string GetCurrencySymbol(eDefinedCurrencies currency)
        {
            switch (currency)
            {
                case eDefinedCurrencies.czk: return "Kč";
                case eDefinedCurrencies.eur: return "€"; //'€' Euro currency sign; HTML: &euro; or &#8364;.
                case eDefinedCurrencies.usd: return "$";
                case eDefinedCurrencies.gbp: return "£";//'£' British Pound Sign; &pound; or &#163
                case eDefinedCurrencies.empty: return String.Empty;
                // Any member not listed above, including lkr and tzs, throws here, so
                // ConvertToMoney with those enum values fails while the string overload of
                // GetCurrencySymbol would print the code.
                default: 
                    throw new NotImplementedException("Currency: " + currency.ToString());
            };
        }

        /// <summary>
        /// The "n2" format uses the current culture's group and decimal separators and always two
        /// decimals; for 1234.5 under en-US this gives "1,234.50 €", or "£ 1,234.50" for the pound.
        /// </summary>
        private static string FormatCurrency(decimal value, string currencySymbol)
        {
            if (String.IsNullOrEmpty(currencySymbol)) { return value.ToString("n2"); }
            if (currencySymbol == "£")//people need currency before value
            {
                return currencySymbol + " " + value.ToString("n2");
            } else {
                return value.ToString("n2") + " " + currencySymbol;
            }
        }


        /// <summary>
        /// The cast to decimal throws OverflowException for NaN, infinities or magnitudes beyond
        /// decimal's range.
        /// </summary>
        public static string ConvertToMoney(double value, string codeCurrency)
        {
            return ConvertToMoney((decimal)value , codeCurrency, true);
        }
        public static string ConvertToMoney(decimal value, string codeCurrency)
        {
            return ConvertToMoney(value, codeCurrency, true);;
        }

        /// <summary>
        /// Returns currency.codeCurrency with 2 decimals. 
        /// </summary>
        /// <param name="value">value to convert</param>
        /// <param name="codeCurrency">Kod currency napr.: usd,czk,eur.</param>
        /// <returned>123,25 EUR </returned>
        /// <param name="translateCurrencySymbol">true to translate currency code to symbol e.g €, false to not to translate.</param>
        public static string ConvertToMoney(decimal value, string codeCurrency, bool translateCurrencySymbol) // Optional parameter must be at the end so adding new overload.
        {
            // With translation off the raw code is appended as given, so "eur" stays lower case,
            // unlike the default branch of GetCurrencySymbol, which upper-cases unknown codes.
            string currency = translateCurrencySymbol ? GetCurrencySymbol(codeCurrency) : codeCurrency;
            return FormatCurrency(value, currency);
        }

        public static string ConvertToMoney(double value, eDefinedCurrencies culture)
        {
            return ConvertToMoney((decimal)value, culture);
        }

        public static string ConvertToMoney(decimal value, eDefinedCurrencies culture)
        {
            return FormatCurrency(value, GetCurrencySymbol(culture));
        }





        public static string ConvertToMoneyWeb(double value, string codeCurrency, bool translateCurrencySymbol) // Optional parameter must be at the end so adding new overload.
        {
            return ConvertToMoneyWeb((decimal)value, codeCurrency, translateCurrencySymbol);
        }
        
        public static string ConvertToMoneyWeb(decimal value, string codeCurrency, bool translateCurrencySymbol) // Optional parameter must be at the end so adding new overload.
        {
            // Every space becomes &nbsp;, including culture group separators that are plain
            // spaces, so the amount does not wrap in HTML.
            return ConvertToMoney(value, codeCurrency, translateCurrencySymbol).Replace(" ", "&nbsp;");
        }
        
        public static string ConvertToMoneyWeb(double value, string codeCurrency)
        {
            return ConvertToMoneyWeb((decimal)value, codeCurrency, true);
        }
        public static string ConvertToMoneyWeb(decimal value, string codeCurrency)
        {
            return ConvertToMoneyWeb(value, codeCurrency, true);
        }
        
        public static string ConvertToMoneyWeb(double value, eDefinedCurrencies culture)
        {
            return ConvertToMoneyWeb((decimal)value, culture);
        }

        public static string ConvertToMoneyWeb(decimal value, eDefinedCurrencies culture)
        {
            // Same space-to-&nbsp; replacement as the string overload, applied after the enum
            // symbol lookup.
            return ConvertToMoney(value, culture).Replace(" ", "&nbsp;");
        }


		//**************************************************
		public static string ConvertByteToHexDef(byte[] buffer, string def) {
			// Any exception from the conversion, such as a null buffer, is swallowed and the
			// caller's default returned.
			try {
				return ConvertByteToHex(buffer);
			} catch {
				return def;
			}
		}

		public static string ConvertByteToHex(byte[] buffer) {
			// Capacity is two characters per byte, the exact output length.
			StringBuilder stringBuilder = new StringBuilder(buffer.Length * 2);
            for (int i = 1; i <= buffer.Length; i++)
            {
                // Each byte becomes two upper-case hex digits, so { 0xAB, 0x01 } yields "AB01".
                stringBuilder.AppendFormat("{0:X2}", buffer[i - 1]);
            }
			return stringBuilder.ToString();
		}

		public static byte[] ConvertHexToByte(string hex) {
			// Integer division drops a trailing odd character, so "ABC" decodes only "AB".
			byte[] data = new byte[hex.Length / 2];
			for (int i = 0; i < data.Length; i++) {
				// Convert.ToByte with base 16 accepts either letter case and throws
				// FormatException on a non-hex pair.
				data[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
			}
			return data;
		}

		public static byte[] ConvertHexToByteDef(string hex, byte[] def) {
			try {
				if (hex == null) {return def; }
				if (hex.Length == 0) {return def; }
				// Odd-length input is rejected here instead of being truncated as ConvertHexToByte
				// would do; bad hex digits are caught below.
				if ((hex.Length % 2) != 0) {return def; }
				return ConvertHexToByte(hex);
			} catch {
				return def;
			}
		}

		//--------------------------------------------------
		public static string ConvertToString (object aObject) {

			// DBNull and null both map to the empty string so database columns and missing objects
			// print the same.
			if (aObject ==  System.DBNull.Value) {return ""; }
			if (aObject == null) {return ""; }

			try {
				return Convert.ToString (aObject);
			} catch {
				return "";
			}
		}

		public static string ConvertToUpperNoSpaces (object value) {

			if (value ==  System.DBNull.Value) {return ""; }
			if (value == null) {return ""; }

			try {
				// Only the ends are trimmed; spaces inside the text stay.
				return value.ToString ().ToUpper ().Trim ();
			} catch {
				return "";
			}
		}

		//-----------------------------------
		public static int ConvertToIntDef(object aNumber, int aIntDefault)	{
			// Convert.ToInt32 returns 0 for null rather than throwing, so null yields 0 and not
			// aIntDefault; DBNull, non-numeric strings and out-of-range values throw and take the
			// default.
			try	{
				return Convert.ToInt32(aNumber);
			}
			catch	{
				return aIntDefault;
			}
		}

		//-----------------------------------
		public static char ConvertToCharDef(object value, char defValue){
			// Convert.ToChar returns '\0' for null; a one-character string converts, while longer
			// strings throw and take the default.
			try	{
				return Convert.ToChar(value);
			}
			catch	{
				return defValue;
			}
		}

        public static double ConvertToDouble(object value) {
            if (value == System.DBNull.Value)
            {
                throw new NullReferenceException("value nemuze byt null");
            }
            if (value == null)
            {
                throw new NullReferenceException("value nemuze byt null");
            }
            // Goes through the string form so the separator normalisation in the string overload
            // applies to every input type.
            return ConvertToDouble(ConvertToString(value));
        }

        public static double ConvertToDouble(string value) {
            if (value.Length <= 0)
            {
                throw new FormatException("Nelze prekonvertovat retezec na string, retezec je prazdny");
            }
            // Only the first character of the culture's decimal separator is used.
            char curentDecimalSeparator = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator[0];
            // Either '.' or ',' is accepted as the decimal mark; under a comma culture "1.5"
            // becomes "1,5", and under a dot culture "1,5" becomes "1.5", both parsing to 1.5.
            if (curentDecimalSeparator == ',') //if decimal separator is comma then replace all . by ,
            {
                return Convert.ToDouble(value.Replace('.', curentDecimalSeparator));
            } else {
                return Convert.ToDouble(value.Replace(',', curentDecimalSeparator));
            }
        }

        public static string ConvertArrayToString(Array values, string separator)
        {
            if (values == null) { return string.Empty; }
            var stringbuilder = new StringBuilder();
            bool first = true;
            // The first item is written without a separator, so { 1, 2, 3 } with ", " gives "1, 2,
            // 3"; an empty array gives "", and null items format as empty text.
            foreach (var item in values)
            {
                if (first)
                {
                    stringbuilder.AppendFormat("{0}",  item);
                }
                else
                {
                    stringbuilder.AppendFormat("{0}{1}", separator, item);
                }
                first = false;
            }
            return stringbuilder.ToString();
        }

        //-----------------------------------
        public static double ConvertToDoubleDef(object value, double aDoubleDefault) {
			// Null and DBNull throw inside ConvertToDouble and so return the default here, as do
			// unparsable strings.
			try	{
                return Util.ConvertToDouble(value);
			}
			catch	{
				return aDoubleDefault;
			}
		}

		//-----------------------------------
		public static bool ConvertToBooleanDef(object value, bool aBooleanDefault) {
			try	{
				if (value == null) {return aBooleanDefault; }
				// Strings must read "True" or "False" in any case; numbers convert as non-zero is
				// true, and anything else throws into the default.
				return Convert.ToBoolean(value);
			}
			catch {
				return aBooleanDefault;
			}
		}
		
		//-----------------------------------
		public static DateTime ConvertToDateTimeDef(object value, DateTime aDateTimeDefault) {
			// Convert.ToDateTime returns DateTime.MinValue for null, and DBNull throws into the
			// default.
			try {
				return Convert.ToDateTime(value);
			}
			catch {
				return aDateTimeDefault;
			}
		}
		//-----------------------------------
		public static DateTime ConvertToDateTimeDef(object aDateTime)
		{
			// DateTime.MinValue serves as the default when none is given.
			return ConvertToDateTimeDef(aDateTime, DateTime.MinValue);
		}


        public static decimal ParseMoney(string str)
        {
            if (String.IsNullOrEmpty(str)) { return decimal.Zero; }
            // Commas become dots and spaces vanish, so "1 234,50" parses as 1234.50; a string with
            // both separators such as "1,234.50" becomes "1.234.50" and throws FormatException.
            str = str.Replace(',', '.').Replace(" ", "");
            // Parsing is invariant so the result does not depend on the server's culture.
            return decimal.Parse(str, CultureInfo.InvariantCulture);
        }

        public static bool TryParseMoney(string str, out decimal val)
        {
            if (!String.IsNullOrEmpty(str)) { str = str.Replace(',', '.').Replace(" ", ""); }
            // NumberStyles.Any also admits a currency symbol, exponent, parentheses and leading or
            // trailing sign; null or empty input returns false with val set to zero.
            return decimal.TryParse(str, NumberStyles.Any, CultureInfo.InvariantCulture, out val);
        }
        //--------- BEGIN Data Base miscelanious -----------------------

        public static int ConvertDBInt(object o, int def)
        {
            if (o == null || o == DBNull.Value) { return def; }
            // An already boxed int is unboxed directly; other types such as long, decimal or the
            // string "42" go through Convert, which may throw on overflow or bad format.
            return o as int? ?? Convert.ToInt32(o);
        }
        public static double ConvertDBDouble(object o, double def)
        {
            if (o == null || o == DBNull.Value) { return def; }
            return o as double? ?? Convert.ToDouble(o);
        }
        public static DateTime ConvertDBDateTime(object o, DateTime def)
        {
            if (o == null || o == DBNull.Value) { return def; }
            return o as DateTime? ?? Convert.ToDateTime(o);
        }
        public static string ConvertDBString(object o, string def)
        {
            if (o == null || o == DBNull.Value) { return def; }
            return o as string ?? Convert.ToString(o);
        }
        public static bool ConvertDBBool(object o, bool def)
        {
            if (o == null || o == DBNull.Value) { return def; }
            return o as bool? ?? Convert.ToBoolean(o);
        }
        public static char ConvertDBChar(object o, char def)
        {
            if (o == null || o == DBNull.Value) { return def; }
            return o as char? ?? Convert.ToChar(o);
        }
        public static decimal ConvertDBDecimal(object o, decimal def)
        {
            if (o == null || o == DBNull.Value) { return def; }
            return o as decimal? ?? Convert.ToDecimal(o);
        }
        /// <summary>
        /// add option to set specific culture info for converting
        /// </summary>
        public static decimal ConvertDBDecimal(object o, decimal def, CultureInfo cultureInfo)
        {
            if (o == null || o == DBNull.Value) { return def; }
            // The culture governs only string inputs; a boxed decimal is returned unchanged.
            return o as decimal? ?? Convert.ToDecimal(o, cultureInfo);
        }
        public static long ConvertDBLong(object o, long def)
        {
            if (o == null || o == DBNull.Value) { return def; }
            return o as long? ?? Convert.ToInt64(o);
        }
        public static Guid ConvertDBGuid(object o, Guid def)
        {
            if (o == null || o == DBNull.Value) { return def; }
            // A boxed Guid is returned as is; anything else must have a text form Guid.TryParse
            // accepts, otherwise ApplicationException carries the offending value.
            if (o is Guid) { return (Guid)o; }
            Guid guidResult = Guid.Empty;
            if (!Guid.TryParse(o.ToString(), out guidResult))
            {
                throw new ApplicationException("Unable to parse object to guid. O:" + o.ToString());
            }
            return guidResult;
        }
        /// <summary>
        /// True for both null and DBNull, the same test the ConvertDB methods use before falling
        /// back to their defaults.
        /// </summary>
        public static bool IsDBNull(object o)
        {
            if (o == null || o == DBNull.Value)
            {
                return true;
            }
            return false;
        }
        //--------- END Data Base miscelanious -----------------------

        //------------------Dataset staffs----------------------------
		public static DataTable dtSelect(DataTable myData, string whereText,string OrderBy)
		{
			return dtSelect(myData, whereText, OrderBy, "");			
		}

		public static DataTable dtSelect(DataTable myData, string whereText)
		{
			return dtSelect(myData, whereText, "", "");			
		}

		public static DataTable dtSelect(DataTable myData, string whereText,string OrderBy, string Distinct)
		{			
			// Clone copies only the schema, so the result starts empty but has the same columns
			// and constraints.
			DataTable dt = myData.Clone();
			
            // whereText and OrderBy follow DataTable.Select expression syntax; an empty filter
            // selects every row, and an empty sort keeps the table's order.
            DataRow[] rows = myData.Select(whereText,OrderBy);
			foreach(DataRow row in rows) 
			{
				dt.ImportRow(row);
			}  

			// A non-empty Distinct list de-duplicates the filtered rows on those columns, always
			// ignoring case.
			if (Distinct.Trim() != "") 
			{
				return dtDistinct(dt, Distinct, false);
			}

			return dt;		
		}

		/// <summary>
		/// Returns the zero-based index of the first row whose column text equals sTEXT, or -1 when
		/// the column is missing or nothing matches.
		/// </summary>
		private static int dtIndexOfValueCol(DataTable sDataTable, string sCOL, string sTEXT, bool CaseSensitive) 
		{

			if (sDataTable.Columns.IndexOf(sCOL) == -1) {return -1; }

			// When not case-sensitive both sides are trimmed and upper-cased, so " abc" matches
			// "ABC".
			if (!CaseSensitive) sTEXT = sTEXT.Trim().ToUpper();

			for(int row = 1; row <= sDataTable.Rows.Count; row++) 
			{

				string qw = sDataTable.Rows[row-1][sCOL].ToString();
				if	(!CaseSensitive) 
				{
					qw = qw.Trim().ToUpper();
				}

				if (qw == sTEXT) return row-1;								
			}

			return -1;
		}

		public static double dtColumnSUM (DataTable aDataTable, string ColumnName) {
			return -999.0;
		}

		public static DataTable dtDelete(DataTable aDataTable, string whereText) 
		{

			// The copy carries an extra column holding each row's original position, so rows
			// matched by the filter can be traced back to aDataTable.
			DataTable tempDataTable = aDataTable.Copy();
			// A fresh GUID as column name cannot collide with an existing column.
			String pomGUI = getGUID();
			tempDataTable.Columns.Add(pomGUI);
			for(int row = 1; row <= tempDataTable.Rows.Count; row++)
				tempDataTable.Rows[row-1][pomGUI] = (row-1).ToString();
			// Rows matching whereText are the ones to drop.
			DataTable hits = dtSelect(tempDataTable, whereText, "");

			// Copy then clear keeps the schema with no rows; aDataTable itself is never modified.
			DataTable holdRes = aDataTable.Copy(); 
			holdRes.Rows.Clear(); 

			// A row survives when its position is absent from the hits; with rows 0-3 and hits at
			// 1 and 3, rows 0 and 2 remain in their original order.
			for(int row = 1; row <= aDataTable.Rows.Count; row++)
				if (dtIndexOfValueCol(hits, pomGUI, (row-1).ToString(), true) <0 )
					   holdRes.ImportRow(aDataTable.Rows[row-1]);
			return holdRes;
		}

		public static DataTable dtDistinct(DataTable myData, string Distinct, bool caseSensitive) 
		{
			// tempData stores one normalised key per distinct combination already kept, with a
			// text column for each name in the comma-separated Distinct list; a repeated name
			// makes Columns.Add throw.
			DataTable tempData = new DataTable("tmpTable"); string[] columnNames = Distinct.Split(',');

			if (Distinct.Trim() != "") 
			{
				// vytvorim pomocnou dt
				foreach(string columnName in columnNames) 
				{
					if (columnName.Trim() != "") 
					{
						tempData.Columns.Add(columnName.Trim());
					}
				}
			}

			//projedu cely datatable a ulozim si distinct hodnoty
			DataRow[] tempRow = new DataRow[myData.Rows.Count];
			// Rows are snapshotted into an array before the scan.
			for(int row = 1; row <= myData.Rows.Count; row++) 
			{
				tempRow[row-1] = myData.Rows[row-1];
			}
		
			// The result shares myData's schema and receives only the first row of each distinct
			// key, in input order.
			DataTable test2 = myData.Clone();
			foreach(DataRow row in tempRow) 
			{
				// With no key columns, such as an empty Distinct, every row is copied unchanged.
				if (tempData.Columns.Count != 0) 
				{
					if (tempData.Rows.Count > 0) 
					{
						// flag turns true once some stored key equals this row's key in every
						// column, so the row is a duplicate and is skipped.
						bool flag = false;
						for(int i = 1; i <= tempData.Rows.Count; i++) 
						{
							bool flag2 = true;
							foreach (DataColumn column in tempData.Columns)
							{
								string zbc;
								if (caseSensitive) 
								{
									// Keeps the original letter case; only the ends are trimmed.
									zbc = ConvertToString(row[column.ColumnName]).Trim();
								}	 
								else 
								{					
									// Case-insensitive keys are trimmed and upper-cased, so "abc "
									// and "ABC" share the key "ABC" and only the first is kept.
									zbc = ConvertToUpperNoSpaces(row[column.ColumnName]).Trim().ToUpper();	
								}


								
								// Stored keys are already normalised, so the stored side only
								// needs trimming; a key column missing from myData throws
								// ArgumentException on the row lookup.
								if (ConvertToString(tempData.Rows[i-1][column.ColumnName]).Trim() != zbc) 
								{
									flag2 = false;
									break;
								}
							}

							if (flag2) 
							{
								flag = true;
								break;
							}
						}

						// No stored key matched, so this row is new: keep it and remember its key
						// for later rows.
						if (!flag) 
						{
							test2.ImportRow(row);
							DataRow row2 = tempData.NewRow();
							foreach (DataColumn column in tempData.Columns)					
							{
								string zb;
								if (caseSensitive) 
								{
									zb = ConvertToString(row[column.ColumnName]).Trim();
								}	 
								else 
								{					
									zb = ConvertToUpperNoSpaces(row[column.ColumnName]).Trim().ToUpper();	
								}
								row2[column.ColumnName] = zb;
							}

							tempData.Rows.Add(row2);
							tempData.AcceptChanges();
						}
					} 
					else 
					{
						// The first row seen always starts the key list, since there is nothing
						// yet to compare against.
						test2.ImportRow(row);
						DataRow row3 = tempData.NewRow();
						foreach (DataColumn column in tempData.Columns)					
						{
							string zb;
							if (caseSensitive) 
							{
								zb = ConvertToString(row[column.ColumnName]).Trim();
							}	 
							else 
							{					
								zb = ConvertToUpperNoSpaces(row[column.ColumnName]).Trim().ToUpper();	
							}
							row3[column.ColumnName] = zb;
						}						
						tempData.Rows.Add(row3);
						tempData.AcceptChanges();
					}
				} 
				else 
				{
					test2.ImportRow(row);
				}
			}

			return test2;
		}

		
	
	
		/// <summary>
		/// Vrati GUID.
		/// </summary>
		/// <returns>vrati GUID string</returns>
		public static string getGUID() 
		{
			// Uses the default format: 36 lower-case hex characters in hyphen-separated groups.
			return Guid.NewGuid().ToString();
		}

		
		/// <summary>
		/// Return JamesCode attribute of the enum instance or null if no attribute is defined
		/// </summary>
		/// <param name="value">Enum instance</param>
		/// <exception cref="ArgumentException">When more than one attribute is on the enum instance</exception>
		/// <returns>JamesCode instance or null</returns>
		public static JamesCode getJamesCode(Enum value)
		{
			// The value must be a named member; an undefined number or a combination of flags has
			// no field of that name, GetField returns null and the next line throws.
			System.Reflection.FieldInfo fi = value.GetType().GetField(value.ToString());
	
			// Attributes are read without inheritance.
			JamesCode[] attributes = (JamesCode[])fi.GetCustomAttributes(typeof(JamesCode), false);
	
			if(attributes.Length == 0)
				return null;
	
			if(attributes.Length > 1)
				throw new ArgumentException("Value defines more than one JamesCode attribute, value: " + value, "value");
	
			return attributes[0];
		}
		
		public static Dictionary<T, string> getTranslationsForEnum<T>(Func<string,string> translationMethod, string enumValueLngKeyPrefix, string translationForDefault)
			where T : struct, IConvertible
        {
            Type t = typeof(T);
            // The struct, IConvertible constraint still admits non-enum types such as int, so this
            // check rejects them at run time.
            if(!t.IsEnum) { throw new ApplicationException("T is not type of an enum"); }
            
            Dictionary<T, string> retDict = new Dictionary<T, string>();

            // Without a prefix the key starts with the enum's type name and a bar; a member Red of
            // enum Color is looked up as "color|red", since prefix and name are both lower-cased.
            string enumValuePrefix = String.IsNullOrEmpty(enumValueLngKeyPrefix) ? String.Format("{0}|" ,t.Name) : enumValueLngKeyPrefix;
            // Dictionary.Add throws if two members share a numeric value, because their keys
            // collide.
            foreach (T tValue in Enum.GetValues(typeof(T)))
            {
                retDict.Add(
                    tValue,  translationMethod( (enumValuePrefix.ToLower() + tValue.ToString().ToLower()))
                    );
            }
            if (!String.IsNullOrEmpty(translationForDefault))
            {
                // The default entry is keyed by the enum's zero value, so it throws if a member
                // already has value 0, since that key exists.
                T defaultValue = (T)Convert.ChangeType(0, t.GetEnumUnderlyingType());
                retDict.Add(defaultValue, translationForDefault);
            }
            return retDict;
        }
        public static Dictionary<T, string> getTranslationsForEnum<T>(Func<string, string> translationMethod, string translationForDefault)
            where T : struct, IConvertible
        {
            return getTranslationsForEnum<T>(translationMethod, null, translationForDefault);
        }

        public static Dictionary<T, string> getTranslationsForEnum<T>(Func<string, string> translationMethod)
            where T : struct, IConvertible
        {
            return getTranslationsForEnum<T>(translationMethod, null , null);
        }


        public static Dictionary<object, string> getNumericTranslationsForEnum<T>(Func<string, string> translationMethod, string enumValueLngKeyPrefix, string translationForDefault)
            where T : struct, IConvertible
        {
            Dictionary<T, string> translatedDictionary = getTranslationsForEnum<T>(translationMethod, enumValueLngKeyPrefix, translationForDefault);
            Type underlyingType = typeof(T).GetEnumUnderlyingType();
            Dictionary<object, string> retDictionary = new Dictionary<object,string>();
            foreach (KeyValuePair<T, string> entry in translatedDictionary)
            {
                // Keys become boxed values of the underlying type, so Color.Red = 1 with an int
                // base becomes the int 1.
                retDictionary.Add(Convert.ChangeType(entry.Key, underlyingType), entry.Value);
            }

            return retDictionary;
        }

        public static Dictionary<object, string> getNumericTranslationsForEnum<T>(Func<string, string> translationMethod, string translationForDefault)
            where T : struct, IConvertible
        {
            return getNumericTranslationsForEnum<T>(translationMethod, null, translationForDefault);
        }

        public static Dictionary<object, string> getNumericTranslationsForEnum<T>(Func<string, string> translationMethod)
            where T : struct, IConvertible
        {
            return getNumericTranslationsForEnum<T>(translationMethod, null, null);
        }

        /// <summary>
        /// Converts a byte array to a base64 (plus optionally compressed) string that can be safely used as URL parameter
        /// Compresses character groups higher than 3. Does not try re-ordering or defining cycling patterns. If there are more than 15 repetitions
        /// only compresses 15 of them
        /// </summary>
        /// <param name="data">the data to be converted</param>
        /// <param name="compress">true if URL encoded string should be compressed</param>
        /// <returns>the converted string</returns>
        public static string ConvertToBase64Url(byte[] data, bool compress)
        {
            // Convert to base 64
            var dataLength = (long)Math.Ceiling(data.Length * (4 / 3.0));
            // The Base64 length is rounded up to a multiple of four; 2 bytes give ceil(2.67) = 3,
            // then 3 + 1 = 4 characters.
            int mod4 = (int)(dataLength % 4);
            if (mod4 != 0)
            {
                dataLength += (4 - mod4);
            }

            var chars = new char[dataLength];
            Convert.ToBase64CharArray(data, 0, data.Length, chars, 0);

            // replace the URL unsafe characters
            for (var ixChars = 0; ixChars < chars.Length; ixChars++)
            {
                var ch = chars[ixChars];
                switch (ch)
                {
                    case '+':
                        chars[ixChars] = '-';
                        break;
                    case '/':
                        chars[ixChars] = '_';
                        break;
                    // The first '=' marks the end of real data: dataLength is cut there and the
                    // index is pushed past the end to stop the scan, so padding is dropped.
                    case '=':
                        dataLength = ixChars;
                        ixChars = chars.Length;
                        break;
                    default:
                        break;
                }
            }

            // run-length encoding compression
            if (compress)
            {
                // A run is tracked by its character ch and start rasStart, while rasCompressed
                // counts characters saved so far; each later character is shifted left by that
                // amount.
                var ch = chars[0];
                var rasStart = 0;
                var rasCompressed = 0;
                for (var ixEncode = 1; ixEncode < dataLength; ixEncode++)
                {
                    // A run is capped at 15 so its length fits in one hex digit; on reaching 15
                    // the group is written and a new run starts on the same character.
                    var rasLength = ixEncode - rasStart;
                    // if the character changed
                    if (ch != chars[ixEncode]
                        || rasLength >= 15)
                    {
                        // Runs of up to three stay literal, since the group form "|", count, char
                        // is three characters and would save nothing.
                        if (rasLength > 3)
                        {
                            // encode the group
                            var repeatedChar = rasLength.ToString("X");
                            // Written over the run's own shifted start, which lies before
                            // ixEncode, so no unread character is overwritten; "AAAAAB" becomes
                            // "|5AB".
                            var ixWriteStart = rasStart - rasCompressed;
                            chars[ixWriteStart] = '|';
                            chars[ixWriteStart + 1] = repeatedChar[0];
                            chars[ixWriteStart + 2] = ch;
                            // A run of five saves two characters, so later characters move two
                            // places left.
                            rasCompressed += (rasLength - 3);
                        }

                        ch = chars[ixEncode];
                        rasStart = ixEncode;
                    }

                    // shift the chars if data has been compressed
                    if (rasCompressed > 0)
                    {
                        // Compacts the current character onto the write position; runs still open
                        // at the end of the data are left literal.
                        chars[ixEncode - rasCompressed] = chars[ixEncode];
                    }
                }

                // The final length drops by the characters saved, 6 - 2 = 4 for "|5AB".
                dataLength -= rasCompressed;
            }

            // Only the first dataLength characters are returned; the rest of the buffer is
            // ignored.
            return new string(chars, 0, (int)dataLength);
        }

        /// <summary>
        /// Converts an URL safe string back to a byte array
        /// </summary>
        /// <param name="data">the URL encoded data</param>
        /// <param name="decompress">true if run-length encoding has been used to compress the data</param>
        /// <returns>the decoded data</returns>
        public static byte[] ConvertFromBase64Url(string data, bool decompress)
        {
            char[] chars;
            int padding;

            if (decompress)
            {
                // The extra capacity is room for expanded runs; the list grows if more is needed.
                var charList = new List<char>(data.Length + 25);
                ushort repeatedChars = 0;
                for (var ixChar = 0; ixChar < data.Length; ixChar++)
                {
                    var ch = data[ixChar];

                    // repeat last character X number of times - found RAS
                    if (ch == '|')
                    {
                        // data must be available
                        ch = data[ixChar + 2];
                        // The count is one hex digit, so a group expands to at most 15 characters.
                        repeatedChars = Convert.ToUInt16(data[ixChar + 1].ToString(), 16);
                        // Skips the count and character so the loop resumes after the group.
                        ixChar += 2;
                    }
                    else
                    {
                        // Reset so an ordinary character is added only once.
                        repeatedChars = 0;
                    }

                    // Restores the standard Base64 characters the encoder replaced.
                    ch = ch == '-' ? '+' : ch == '_' ? '/' : ch;
                    charList.Add(ch);

                    // The character was already added once, so count - 1 more copies follow; "|5A"
                    // yields five 'A's.
                    if (repeatedChars > 1)
                    {
                        for (var ixRepeat = 1; ixRepeat < repeatedChars; ixRepeat++)
                        {
                            charList.Add(ch);
                        }
                    }
                }

                // determine padding
                padding = 4 - (charList.Count % 4);
                // A length already divisible by four needs no padding; 22 characters get 2 '=' and
                // 24 get none.
                if (padding == 4)
                {
                    padding = 0;
                }

                for (var ix = 0; ix < padding; ix++)
                {
                    charList.Add('=');
                }

                chars = charList.ToArray();
            }
            else
            {
                // determine padding
                padding = (4 - (data.Length % 4));
                if (padding == 4)
                {
                    padding = 0;
                }

                // The last padding slots are left empty here and filled by the loop below.
                chars = new char[data.Length + padding];

                // re-pad the chars
                for (var ix = 0; ix < data.Length; ix++)
                {
                    var ch = data[ix];
                    chars[ix] = ch == '-' ? '+' : ch == '_' ? '/' : ch;
                }
            }

            // Writes '=' into the padding slots; in the decompress branch they already hold '='.
            for (var ix = chars.Length - padding; ix < chars.Length; ix++)
            {
                chars[ix] = '=';
            }

            // Throws FormatException if the restored text is not valid Base64.
            return Convert.FromBase64CharArray(chars, 0, chars.Length);
        }

		/// <summary>
		/// Check email
		/// </summary>
		/// <param name="email">email to be checked</param>
		/// <returns>true if email is valid</returns>
		public static bool IsValidEmail(string email) {
			// '\0' means the input is a single address, not a list.
			return IsValidEmail(email, '\0');
		}

		/// <summary>
		/// Check email
		/// </summary>
		/// <param name="email">email to be checked</param>
		/// <param name="mailSeparator">separator symbol for list of emails</param>
		/// <returns>true if email is valid</returns>
		public static bool IsValidEmail(string email, char mailSeparator) {
			if (mailSeparator == '\0') {
				// A single address is trimmed first, so surrounding spaces are allowed; null input
				// throws.
				return _mailRegEx.IsMatch(email.Trim());
			} else {
				// Empty entries are dropped, so doubled or trailing separators are ignored.
				string[] emails = email.Split(new char[] { mailSeparator }, StringSplitOptions.RemoveEmptyEntries);
				for (int i = 0; i < emails.Length; i++) {
					if (!_mailRegEx.IsMatch(emails[i])) {return false; }
				}
				// Also true when the list has no entries at all, such as ";;".
				return true;
			}
		}

		/// <summary>
		/// Check IP address, also a list of addresses separated by ';'
		/// </summary>
		/// <param name="ipAddress">an IP address to be checked</param>
		/// <returns>true if an IP address is valid</returns>
		public static bool IsValidIPAddress(string ipAddress) {

			//null or empty address is valid
			if (String.IsNullOrEmpty(ipAddress)) {
				return true;
			}
			//check IP address legal chars
			return (_ipAddressRegEx.IsMatch(ipAddress.Trim()));
		}

    }

    /// <summary>
    /// Only fields can carry it, which for enums means individual members as read by getJamesCode.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class JamesCode : Attribute
    {
        string _code;
        int _id;
        public JamesCode (string code)
        {
            _code = code;
            // -1 marks that no numeric id was supplied.
            _id = -1;
        }

        public JamesCode (int id, string code)
        {
            _id = id;
            _code = code;
        }

        public string Code { get { return _code; }}
        public int ID { get { return _id; }}
    }

}
