/*
 * Splits one combined percentage charge into component charge lines, with every component computed
 * on the same net base. The price method removes the combined charge to recover the base and
 * passes it to the base method, which gets the component bags from getCharges.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;

using cz.belletix.util.TaxStructureProviders.DataBags;

namespace cz.belletix.util.TaxStructureProviders
{
    public class BaseTaxStructureProvider : TaxStructureProviderBase
    {
        public override TaxValueBag[] getTaxSturctureFromPrice(decimal charge, decimal price)
        {
            //  no taxes : return null

            if (_Taxes == null || _Taxes.Length == 0) { return null; }

            //  return structure
            decimal baseValue = price - price * (charge / (100m + charge));

            return getTaxSturctureFromBase(charge, baseValue);
        }

        public override TaxValueBag[] getTaxSturctureFromBase(decimal charge, decimal baseValue)
        {
            //  no taxes : return null

            if (_Taxes == null || _Taxes.Length == 0) { return null; }

            //  get maching charges
            TaxChargeBag[] charges;

            try
            {
                charges = getCharges(charge);
            }
            catch
            {
                // If getCharges fails, the method returns a single tax line that carries the whole
                // charge, named from it as a two-decimal percentage.
                charges = new TaxChargeBag[] { new TaxChargeBag() { Name = "TAX " + (charge /100m).ToString("P2", CultureInfo.InvariantCulture),Charge=charge,ColName="CUSTOMTAX",IsTax=true } };
            }

            //  get matching value struct.TaxValueBag
            List<TaxValueBag> tvlst = new List<TaxValueBag>();

            foreach (TaxChargeBag cbag in charges)
            {
                if (!(cbag.Charge == Decimal.Zero))
                {
                    // Components are not compounded. Each is a plain percentage of the same base,
                    // rounded to cents away from zero, so base 100 at 12% gives 12.00.
                    decimal tvalue = Math.Round(baseValue * (cbag.Charge / 100m), 2, MidpointRounding.AwayFromZero);
                    tvlst.Add(new TaxValueBag() 
                             { Value = tvalue, Base = baseValue,Charge=cbag.Charge,ColName=cbag.ColName,IsTax=cbag.IsTax,Name=cbag.Name });
                }
            }
            return tvlst.ToArray();
        }


    }
}
