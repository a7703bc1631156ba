/*
 * Card brands stored in one byte, AmericanExpress at zero and Unknown as the last value.
 */
namespace cz.belletix.util
{
    /// <summary>
    /// Jednotlive druhy karet
    /// </summary>
    public enum CardType : byte
    {
        AmericanExpress = 0,
        AustralianBankCard,
        DiscoverNovus,
        DinersClub,
        CarteBlanche,
        MasterCard,
        Visa,
        JCB,
        Unknown
    }
}
