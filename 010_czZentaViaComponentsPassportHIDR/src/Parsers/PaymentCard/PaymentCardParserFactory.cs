/*
 * Factory that builds PaymentCardParser for readings whose three-character prefix matches the
 * byte-table string and that have two lines.
 */
namespace cz.ZentaVia.Components.PassportHIDReader.Parsers.PaymentCard
{
    internal class PaymentCardParserFactory : IParserFactory
    {
        public string ParserCode
        {
            // Built from the same bytes that IsPaymentCard compares against, so the ordinal match
            // in GetParserByCode succeeds.
            get { return new string((new System.Text.ASCIIEncoding()).GetChars(new byte[] { 67, 17, 66 }));}
        }

        public int LinesCount
        {
            get { return 2; }
        }

        public IParser CreateParser(string[] lines)
        {
            return new PaymentCardParser(lines);
        }
    }
}
