/*
 * Parser contract: a boolean Validate and a Parse returning SubjectInformations, with no call
 * order imposed here.
 */
namespace cz.ZentaVia.Components.PassportHIDReader.Parsers
{
    public interface IParser
	{
        bool Validate();

        SubjectInformations Parse();
    }
}
