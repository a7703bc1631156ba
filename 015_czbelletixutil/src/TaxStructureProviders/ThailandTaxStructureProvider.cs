/*
 * Thailand list: a 10% non-tax service charge followed by 7% and 5% VAT entries, with getCharges
 * replaced by a fixed lookup instead of the base greedy split.
 */
using System.Linq;
using cz.belletix.util.TaxStructureProviders.DataBags;

namespace cz.belletix.util.TaxStructureProviders
{
    public class ThailandTaxStructureProvider : CumulativeTaxStructureProvider
    {
        protected override TaxChargeBag[] getTaxes()
        {
            // getCharges picks entries by index, so this order (service, 7, 5) must be kept.
            return new TaxChargeBag[]{
               new TaxChargeBag() { Charge = 10, Name = "Service charge", ColName = "SERVICECHARGE", IsTax = false },
                new TaxChargeBag() { Charge = 7, Name = "VAT", ColName = "VAT", IsTax = true },
                new TaxChargeBag() { Charge = 5, Name = "VAT", ColName = "VAT2", IsTax = true } };
        }

        public override TaxChargeBag[] getCharges(decimal vatcharge)
        {
            if (vatcharge == 0)
                return new TaxChargeBag[] { new TaxChargeBag() { Charge = 0 } };

            // An exact rate match wins first, so a rate of 10 returns only the service charge.
            if (_Taxes.Any(x => x.Charge == vatcharge))
            {
                return _Taxes.Where(x => x.Charge == vatcharge).ToArray();
            }
            else if (vatcharge == 15.5m)
            {
                // 15.5 equals 10 + 5 × 1.10, the service charge plus 5% on the charged amount, so
                // it maps to entries 0 and 2; 17.7 likewise equals 10 + 7 × 1.10.
                return new TaxChargeBag[] {_Taxes[0], _Taxes[2]};
            }
            else if (vatcharge == 17.7m)
            {
                return new TaxChargeBag[] { _Taxes[0], _Taxes[1] };
            }

            // Any other rate becomes one CUSTOMTAX entry named Undefined TAX, rather than the
            // Custom tax name used by the base class.
            return new TaxChargeBag[]
            {
                new TaxChargeBag() {Charge = vatcharge, Name = "Undefined TAX", ColName = "CUSTOMTAX", IsTax = true}
            };


        }
    }


}
