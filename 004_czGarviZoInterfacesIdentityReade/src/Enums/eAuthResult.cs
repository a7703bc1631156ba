/*
 * Enumerates authentication result codes; the first member is -1 and the rest run 0 to 4.
 */
namespace cz.GarviZo.Interfaces.IdentityReaderRest.Enums
{
    public enum eAuthResult
    {
        nevyhodnoceno = -1,
        overen = 0,
        neoveren = 1,
        neprovedeno = 2,
        varovani = 3,
        upozorneni = 4
    }
}
