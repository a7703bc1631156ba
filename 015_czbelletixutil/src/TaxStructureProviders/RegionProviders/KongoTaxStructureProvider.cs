/*
 * Supplies the Kongo rate list: 16% VAT and a 4% tourism tax as taxes, then a 2% service charge
 * flagged non-tax.
 */
using cz.belletix.util.TaxStructureProviders.DataBags;

namespace cz.belletix.util.TaxStructureProviders.RegionProviders
{
    public class KongoTaxStructureProvider : BaseTaxStructureProvider
    {
        protected override TaxChargeBag[] getTaxes()
        {
            // Entries are ordered from the highest rate to the lowest.
            return new TaxChargeBag[]{
                new TaxChargeBag() { Charge = 16, Name = "VAT", ColName = "VAT", IsTax = true },
                new TaxChargeBag() { Charge =4, Name = "Tourism tax", ColName = "TOURISMTAX", IsTax = true },
                new TaxChargeBag() { Charge =2, Name = "Service charge", ColName = "SERVICECHARGE" , IsTax = false }
            };
        }

    }
}
