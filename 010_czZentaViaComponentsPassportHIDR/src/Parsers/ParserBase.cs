/*
 * Shared parsing for two-line passport, ID and visa readings. Parse rejects short or '*'-marked
 * input, then uses HasNameOnBothLines to pick one of two layouts and fills a single
 * SubjectInformations that subclasses finish. Each instance holds one _si, so calling Parse again
 * refills the same object.
 */
using System;
using System.Globalization;
using System.Linq;
using cz.ZentaVia.Components.PassportHIDReader.Exceptions;
using cz.ZentaVia.Components.PassportHIDReader.Helpers;

namespace cz.ZentaVia.Components.PassportHIDReader.Parsers
{
    //Common Traveler Line formatting
    //Pozice Jmeno		        Delka	Value
    //1				            K		“P” or “I”
    //2 		                P		“<”
    //3–5	StavVydavajici	    3		Cyrillic
    //6–31	PrijmeniJmeno       26		Cyrillic, (<<)
    //32–35	CisloDokladu	    9		ASCII
    //36	KontrolniCislice	K		
    //Second Traveler Line (Passport)
    //Pozice Jmeno		        Delka	Value
    //39–41	StatPrislusnosti	3		Cyrillic
    //42–47	DatumNarozeni       6		YY/MM/DD
    //48	            K		
    //
    //49	PohlaviMF			    "M” or “F”
    //50–55	DatumKonceDok	    6		YY/MM/DD
    //56	K		
    //57–70	C		            14  	Cyrillic
    //71	K		
    //72	                      K		“<”
    //Second Traveler Line (ID)
    //Pozice Jmeno		        Delka	Value
    //39–41	StatPrislusnosti	3		Cyrillic
    //42–47	DatumNarozeni       6		YY/MM/DD
    //48	                      K	
    //49	PohlaviMF			    1		“M” or “F”
    //50–55	DatumKonceDok	    6		YY/MM/DD
    //56	                      K		
    //57–70	C		            14  	(HČ a TD<1> special code;)
    //71	K		
    //72	                      K		“<”
    internal abstract class ParserBase : IParser
    {
        protected string[] _lines;
        protected SubjectInformations _si;

        public abstract bool Validate();

        public ParserBase(string[] lines)
        {
            _lines = lines;
            _si = new SubjectInformations();
        }

        public virtual SubjectInformations Parse()
        {
            if (_lines.Length < 2)
            {
                throw new InvalidDataFormatException();
            }

            // A '*' anywhere in either line is treated as corrupted data, not as a format error.
            if (_lines[0].Contains("*") || _lines[1].Contains("*"))
            {
                throw new CorruptedDataException();
            }

            // Layout choice example: a second line starting "AB1234567<" fails the digit test and
            // uses the standard layout. A second line starting with 13 digits and with digits at
            // 27–33 uses the name-split layout.
            if (!HasNameOnBothLines(_lines[1]))
            {
                ParseFirstLine();
                ParseSecondLine();
            }
            else
            {
                ParseFirstLineWithName();
                ParseSecondLineWithName();
            }

            return _si;
        }

        private void ParseFirstLine()
        {
            _si.DocumentSubType = _lines[0].Substring(1, 1).Trim('<');
            _si.PublishingStateCode = _lines[0].Substring(2, 3).Trim('<');

            // The search starts at index 5, after the type, subtype and country. For
            // "P<CZENOVAK<<JAN<<<" the delimiter is 10, giving last name "NOVAK" and first name
            // "JAN". If there is no "<<", Substring throws.
            var delimiter = _lines[0].IndexOf("<<", 5);
            _si.LastName = _lines[0].Substring(5, delimiter - 5).Trim('<').Replace("<", " ");
            _si.FirstName = _lines[0].Substring(delimiter + 2).Trim('<').Replace("<", " ");
        }

        /// <summary>
        /// The fixed offsets skip index 9, 19 and 27, which are the check-digit positions: the ID
        /// is at 0–8, nationality at 10–12, birth date at 13–18, sex at 20, expiry at 21–26, and
        /// optional text from 28.
        /// </summary>
        private void ParseSecondLine()
        {
            _si.IDNumber = _lines[1].Substring(0, 9).Trim('<');
            _si.NationalityCode = _lines[1].Substring(10, 3).Trim('<');
            _si.BirthDate = ParserHelper.ParseBirthDateyyMMdd(_lines[1].Substring(13, 6).Trim('<'));
            _si.Sex = _lines[1].Substring(20, 1).Trim('<');
            DateTime validity;
            // Expiry is parsed tolerantly: an unreadable value leaves Validity at
            // default(DateTime) instead of throwing. The birth date is parsed without that
            // fallback.
            if (ParserHelper.TryParseExpiry(_lines[1].Substring(21, 6).Trim('<'), "yyMMdd", out validity))
                _si.Validity = validity;

            _si.OptionalText = _lines[1].Substring(28).Trim('<');
        }

        private void ParseFirstLineWithName()
        {
            _si.DocumentSubType = _lines[0].Substring(1, 1);
            _si.PublishingStateCode = _lines[0].Substring(2, 3);
            _si.NationalityCode = _si.PublishingStateCode;
            // In this layout, "<<" becomes a space, while single '<' characters inside the name
            // are left in place.
            _si.LastName = _lines[0].Substring(5, 25).Trim('<').Replace("<<", " ");
        }

        private void ParseSecondLineWithName()
        {
            _si.IDNumber = _lines[1].Substring(0, 12);
            _si.FirstName = _lines[1].Substring(13, 14).Trim('<').Replace("<<", " ");
            // The issue date is read from the first four characters of the second line as yyMM,
            // for example "2103…" gives March 2021. An invalid month throws FormatException.
            _si.DateOfIssue = DateTime.ParseExact(_lines[1].Substring(0, 4), "yyMM", CultureInfo.InvariantCulture);
            _si.BirthDate = ParserHelper.ParseBirthDateyyMMdd(_lines[1].Substring(27, 6).Trim('<'));
            _si.Sex = _lines[1].Substring(34, 1);
        }

        private bool HasNameOnBothLines(string secondLine)
        {
            // Both slices need a second line at least 34 characters long, otherwise Substring
            // throws before any parser validation runs.
            string date1 = secondLine.Substring(0, 13);
            string date2 = secondLine.Substring(27, 7);
            return date1.All(char.IsDigit) && date2.All(char.IsDigit);
        }
    }
}
