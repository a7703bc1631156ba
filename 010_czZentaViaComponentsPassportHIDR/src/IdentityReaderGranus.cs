/*
 * Connects to a Desko HID reader device, turns its RFID and contact-card reads into text, and maps
 * that text to a SubjectInformations record. The constructor connects and installs a listener that
 * raises OnDataRead. ReadRawData turns that event into a blocking call with a timeout. The static
 * ParseData splits the text into lines, picks a parser set from the document prefix and issuing
 * country, and runs Validate then Parse. It then normalizes the name casing and the sex code.
 * Dispose releases the device.
 */
using cz.ZentaVia.Components.PassportHIDReader.Exceptions;
using cz.ZentaVia.Components.PassportHIDReader.Helpers;
using Desko.HidApi;
using System;
using System.Text;
using System.Threading;

namespace cz.ZentaVia.Components.PassportHIDReader
{
    public class IdentityReaderGranus : IDisposable
    {
        private Device _device;
        public event Action<string> OnDataRead;
        public bool IsConnected { get { return _device.IsConnected(); } }

        public IdentityReaderGranus()
        {
            _device = new Device(false);
            _device.Connect();
            // Reads from any other module type are dropped. The bytes are decoded with
            // Encoding.Default, so the text depends on the platform's default encoding.
            _device.ReadDataListener = (moduleType, readBuffer) =>
            {
                if (moduleType == Module.eModuleRfid || moduleType == Module.eModuleContactCard)
                {
                    string text = Encoding.Default.GetString(readBuffer);
                    // The delegate is copied to a local so that an unsubscribe between the null
                    // check and the call cannot leave a null delegate to invoke.
                    var onDataRead = this.OnDataRead;
                    if (onDataRead != null)
                    {
                        onDataRead(text);
                    }
                }
            };
        }

        /// <summary>
        /// Blocks until the next OnDataRead or the timeout and throws TimeoutException if nothing
        /// arrived. Each call adds one handler to OnDataRead and removes it before returning.
        /// </summary>
        public string ReadRawData(int millisecondsTimeout)
        {
            var reset = new AutoResetEvent(false);
            var returnData = string.Empty;
            var dataReaded = false;
            var released = false;
            Action<string> handler = (data) =>
            {
                // Locking on reset and checking released keeps a read that arrives on the device
                // thread after the timeout from calling Set on an event the finally block has
                // already disposed.
                lock (reset)
                {
                    if (released)
                    {
                        return;
                    }
                    returnData = data;
                    dataReaded = true;
                    reset.Set();
                }
            };
            OnDataRead += handler;

            try
            {
                reset.WaitOne(millisecondsTimeout);
            }
            finally
            {
                OnDataRead -= handler;
                lock (reset)
                {
                    released = true;
                    reset.Dispose();
                }
            }
            // This tests dataReaded rather than the WaitOne result. Data delivered between the
            // timeout and the handler's removal is still returned instead of raising
            // TimeoutException.
            if (!dataReaded)
            {
                throw new System.TimeoutException();
            }
            return returnData;
        }

        /// <param name="rawData">cr/lf/<docType><    <ID_No*Country<<Name></param>

        public static SubjectInformations ParseData(string rawData)
        {
            if (string.IsNullOrEmpty(rawData))
            {
                throw new NoDataException();
            }

            // Removing "\n" turns "\r\n" line endings into single "\r" separators. A trailing "\r"
            // still leaves an empty last element, which raises the line count used to pick a
            // parser.
            if (rawData.Contains("\n"))
            {
                rawData = rawData.Replace("\n", string.Empty);
            }

            //Vyřízáváme \r z datového řetězce
            var splitedRawData = rawData.Split('\r');
            if (splitedRawData.Length < 2)
            {
                throw new InvalidDataFormatException();
            }

            // Identifikátor dokumnetu
            var parserIndentificator = splitedRawData[0].Substring(0, 1);
            // Země vydání dokumnetu - KYA - Kenya
            var publishCountryCode = splitedRawData[0].Substring(2, 3);

            //Vytovření factory
            ParserFactory factory;
            // The first three characters are compared with the string built from the byte table.
            // On a match, those three characters become the identifier so that they equal
            // PaymentCardParserFactory.ParserCode.
            if (IsPaymentCard(splitedRawData[0].Substring(0,3)))
            {
                parserIndentificator = splitedRawData[0].Substring(0, 3);
                factory = new ParserFactory(AvailableParsersHelper.GetAvailablePaymentCardParsers());
            }
            else
            {
                factory = getParsers(publishCountryCode);
            }

            //Zjistím jestli dokument je typu C/I/V
            var searchedParser = factory.ParseCommand(parserIndentificator, splitedRawData.Length, splitedRawData);
            // Null means no factory matched both the identifier and the line count. The shown
            // parsers' Validate methods throw on short lines instead of returning false.
            if (searchedParser == null || !searchedParser.Validate())
            {
                return null;
            }

            var subjectInformations = searchedParser.Parse();
            subjectInformations.FirstName = CapitalizeText(subjectInformations.FirstName);
            subjectInformations.LastName = CapitalizeText(subjectInformations.LastName);

            // Sex is recoded to "1" for "M" and "0" for "F". Anything else, including null or a
            // trimmed-away "<", becomes "-1".
            switch (subjectInformations.Sex)
            {
                case ("M"):
                    subjectInformations.Sex = "1";
                    break;
                case ("F"):
                    subjectInformations.Sex = "0";
                    break;
                default:
                    subjectInformations.Sex = "-1";
                    break;
            }

            return subjectInformations;
        }

        private static ParserFactory getParsers(string publishCountryCode)
        {
            if (publishCountryCode == "KYA")
            {
                return new ParserFactory(AvailableParsersHelper.GetAvailableKenyaParsers());
            }
            else
            {
                return new ParserFactory(AvailableParsersHelper.GetAvailableParsers());
            }
        }

        private static bool IsPaymentCard(string documentTypeText)
        {
            string result = new string((new System.Text.ASCIIEncoding()).GetChars(new byte[] { 67, 17, 66 }));
            if (result.Equals(documentTypeText))
            {
                return true;
            }
            else
            {
                return false;
            }

        }

        /// <summary>
        /// Null or empty input is returned unchanged, and a single character is only upper-cased.
        /// With spaces, only the first two words are kept: "JOHN PAUL SMITH" becomes "John Paul".
        /// </summary>
        private static string CapitalizeText(string s)
        {
            if (String.IsNullOrEmpty(s))
            {
                return s;
            }

            if (s.Length == 1)
            {
                return s.ToUpper();
            }

            var parts = s.Split(' ');
            if (parts.Length > 1)
            {
                return Char.ToUpper(parts[0][0]) + parts[0].Substring(1).ToLower() + " " + Char.ToUpper(parts[1][0]) + parts[1].Substring(1).ToLower();
            }

            return Char.ToUpper(s[0]) + s.Substring(1).ToLower();
        }

        public void Dispose()
        {
            // Nulling _device after disposing makes a second Dispose call do nothing.
            if (_device != null)
            {
                _device.Dispose();
                _device = null;
            }
        }
    }
}
