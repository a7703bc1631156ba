/*
 * Supplies the fixed lists of parser factories that ParserFactory searches to turn a raw document
 * reading into a parser, with one list for general documents, one for readings issued by "KYA" and
 * one for payment cards.
 */
using cz.ZentaVia.Components.PassportHIDReader.Parsers;
using cz.ZentaVia.Components.PassportHIDReader.Parsers.PaymentCard;
using System.Collections.Generic;

namespace cz.ZentaVia.Components.PassportHIDReader.Helpers
{
    public static class AvailableParsersHelper
    {
        /// <summary>
        /// Each call builds a new array of new factory instances. GetParserByCode takes the first
        /// entry whose code and line count both match, and every code/count pair here is distinct
        /// (I/2, P/2, V/2, I/3, A/3, C/3), so the order only matters if a duplicate pair is added.
        /// </summary>
        public static IEnumerable<IParserFactory> GetAvailableParsers()
        {
            return new IParserFactory[]
            {
                new IDParserFactory(),
                new PassportParserFactory(),
                new VisaParserFactory(),
                new NewIDParserFactory(),
                new ARDParserFactory(),       
                new CParserFactory()          
            };
        }

        /// <summary>
        /// Used when characters 2–4 of the first line are "KYA". The "I"/3-line slot goes to the
        /// Kenya ID parser here, in place of the new-ID parser in the general list.
        /// </summary>
        public static IEnumerable<IParserFactory> GetAvailableKenyaParsers()
        {
            return new IParserFactory[]
            {
                new KenyaIDParserFactory(),
                new KenyaPassportParserFactory(),
                new KenyaVisaParserFactory(),
                new ARDParserFactory(),
                new CParserFactory()
            };
        }

        public static IEnumerable<IParserFactory> GetAvailablePaymentCardParsers()
        {
            return new IParserFactory[]
            {
                new PaymentCardParserFactory()
            };
        }
    }
}
