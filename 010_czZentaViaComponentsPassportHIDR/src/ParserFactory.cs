/*
 * Holds one list of parser factories and, for a given identifier and line count, finds the first
 * matching factory and asks it to build a parser over the split lines. The list comes from
 * AvailableParsersHelper through IdentityReaderGranus.ParseData.
 */
using cz.ZentaVia.Components.PassportHIDReader.Parsers;
using System.Collections.Generic;

namespace cz.ZentaVia.Components.PassportHIDReader
{
    public class ParserFactory
    {
        private readonly IEnumerable<IParserFactory> _availableParsers;

        public ParserFactory(IEnumerable<IParserFactory> availableParsers)
        {
            _availableParsers = availableParsers;
        }

        /// <summary>
        /// Vyhledá a vytvoří odpovídající parser
        /// </summary>
        public IParser ParseCommand(string parserCode, int linesCount, string[] lines)
        {
            // Returns null rather than throwing when nothing matches, and ParseData treats that as
            // an unrecognised document.
            IParserFactory parserFactory = GetParserByCode(parserCode, linesCount);
            return parserFactory == null ? null : parserFactory.CreateParser(lines);
        }

        /// <summary>
        /// Vyhledá parser podle kodu parseru a počtu řádků
        /// </summary>
        private IParserFactory GetParserByCode(string parserCode, int linesCount)
        {
            foreach (var parser in _availableParsers)
            {
                // Both tests are exact: "P" with 3 lines matches no factory, even though a "P"
                // factory exists for 2 lines.
                if (parser.ParserCode == parserCode && parser.LinesCount == linesCount)
                {
                    return parser;
                }
            }

            return null;
        }
    }
}
