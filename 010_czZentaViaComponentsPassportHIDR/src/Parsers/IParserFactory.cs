/*
 * Factory contract that exposes a code and a line count, and builds an IParser from an array of
 * lines.
 */
namespace cz.ZentaVia.Components.PassportHIDReader.Parsers
{
    public interface IParserFactory
	{
        string ParserCode { get; }

        int LinesCount { get; }

        IParser CreateParser(string[] lines);
    }
}
