/*
 * Maps a region enum value to a new provider instance, so callers get that region's tax list and
 * splitting rules through the TaxStructureProviderBase members. Each call creates a fresh object;
 * nothing is cached or shared between calls.
 */
using cz.belletix.util.TaxStructureProviders.RegionProviders;

namespace cz.belletix.util.TaxStructureProviders
{
    public static class TaxStructureProviderFactory
    {
        public static TaxStructureProviderBase getTaxStructureProvider(eTaxStructureRegions region)
        {
            // Every handled case returns directly, so no case falls through to another region's
            // provider.
            switch (region)
            {
                case eTaxStructureRegions.Thailand:
                    return new ThailandTaxStructureProvider();
                case eTaxStructureRegions.UAE:
                    return new UAETaxStructureProvider();
                case eTaxStructureRegions.Africa:
                    return new AfricaTaxStructureProvider();
                case eTaxStructureRegions.Fiji:
                    return new FijiTaxStructureProvider();
                case eTaxStructureRegions.SriLanka:
                    return new SriLankaTaxStructureProvider();
                case eTaxStructureRegions.Kongo:
                    return new KongoTaxStructureProvider();
                case eTaxStructureRegions.Philippines:
                    return new PhilippinesTaxStructureProvider();
                case eTaxStructureRegions.UAE_RAK:
                    return new UAE_RAK_TaxStructureProvider();
                case eTaxStructureRegions.UAE_UAQ:
                    return new UAE_UAQ_TaxStructureProvider();
                case eTaxStructureRegions.VNM:
                    return new VNMTaxStructureProvider();
                case eTaxStructureRegions.IDN:
                    return new IDN_TaxStructureProvider();
                case eTaxStructureRegions.NPL:
                    return new NepalTaxStructureProvider();
                case eTaxStructureRegions.LAK:
                    return new LaosTaxStructureProvider();
                    
            }

            // Any enum value without a case yields null, so callers must check the result before
            // calling provider methods on it.
            return null;
        }
    }
}
