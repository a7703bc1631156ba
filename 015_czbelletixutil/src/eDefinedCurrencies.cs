/*
 * Currency codes numbered from 1, with empty last at 7.
 */
namespace cz.belletix.util
{
    public enum eDefinedCurrencies
    {
        czk = 1,
        usd = 2,
        gbp = 3,
        eur = 4,
        lkr = 5,
        tzs = 6,
        empty = 7
    }
}
