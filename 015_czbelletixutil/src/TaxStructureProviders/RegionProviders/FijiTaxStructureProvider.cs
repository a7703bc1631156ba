/*
 * Supplies the Fiji rate list to its base class, with every entry flagged as tax and rates running
 * 15, 10, 9, 6 and 5.
 */
using cz.belletix.util.TaxStructureProviders.DataBags;

namespace cz.belletix.util.TaxStructureProviders.RegionProviders
{
    public class FijiTaxStructureProvider : BaseTaxStructureProvider
    {
        protected override TaxChargeBag[] getTaxes()
        {
            // Display names repeat (two VAT, two Environmental levy), so only ColName tells these
            // entries apart.
            return new TaxChargeBag[]{
                new TaxChargeBag() { Charge = 15, Name = "VAT", ColName = "VAT", IsTax = true },
                new TaxChargeBag() { Charge = 10, Name = "Environmental levy", ColName = "LEVY", IsTax = true },
                new TaxChargeBag() { Charge = 9, Name = "VAT", ColName = "SERVICECHARGE", IsTax = true },
                new TaxChargeBag() { Charge = 6, Name = "Standard tax (SST)", ColName = "SST", IsTax = true },
                new TaxChargeBag() { Charge = 5, Name = "Environmental levy", ColName = "LEVY2", IsTax = true },
            };
        }

    }
}
