/*
 * Numbered region keys in the tax structure namespace; explicit values keep each number fixed if
 * members move.
 */
namespace cz.belletix.util.TaxStructureProviders
{
    public enum eTaxStructureRegions
    {
        Default=0,
        Thailand=1,
        UAE=2,
        Fiji=3,
        Africa=4,
        SriLanka=5,
        Kongo=6,
        Philippines=7,
        UAE_RAK=8,
        UAE_UAQ=9,
        VNM=10,
        IDN=11,
        NPL=12,
        LAK=13
    }
}
