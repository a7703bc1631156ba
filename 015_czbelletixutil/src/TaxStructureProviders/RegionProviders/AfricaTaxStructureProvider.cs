/*
 * Supplies the Africa rate list to its base class: 16% VAT and a 2% levy flagged as taxes, and 10%
 * and 5% service charges flagged as non-tax.
 */
using cz.belletix.util.TaxStructureProviders.DataBags;

namespace cz.belletix.util.TaxStructureProviders.RegionProviders
{
    public class AfricaTaxStructureProvider: BaseTaxStructureProvider
    {
        protected override TaxChargeBag[] getTaxes()
        {
            // Listed from the highest rate to the lowest, with the levy last.
            return new TaxChargeBag[]{
                new TaxChargeBag() { Charge = 16, Name = "VAT", ColName = "VAT", IsTax = true },
                new TaxChargeBag() { Charge = 10, Name = "Service charge 10%", ColName = "SERVICECHARGE", IsTax = false },
                new TaxChargeBag() { Charge = 5, Name = "Service charge 5%", ColName = "SERVICECHARGE2", IsTax = false },
                new TaxChargeBag() { Charge = 2, Name = "Levy fee", ColName = "LEVYFEE", IsTax = true }
            };
        }

    }
}
