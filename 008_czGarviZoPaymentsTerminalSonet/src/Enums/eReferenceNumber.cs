/*
 * Maps terminal operation kinds to single-letter character codes, each stored as that character's
 * integer value.
 */
namespace cz.GarviZo.Payments.TerminalSonet.Enums
{
    public enum eReferenceNumber
    {
        Preuthorization = 'A',
        CompletePreauth = 'C',
        AvailableFunds = 'F',
        SaleOrRecharge = 'P',
        Refund = 'R',
        SwipeCard = 'S',
        Reversal = 'X'
    }

}
