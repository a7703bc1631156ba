/*
 * UAE_UAQ provider: getTaxes lists a 10% service charge and two 5% taxes, and getCharges maps a
 * combined percentage to those bags. getTaxSturctureFromBase then splits a base amount in two
 * passes. Non-tax bags are taken on the base and added to a running total, and tax bags are then
 * taken on that total. Amounts round to 2 decimals, midpoint away from zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using cz.belletix.util.TaxStructureProviders.DataBags;

namespace cz.belletix.util.TaxStructureProviders.RegionProviders
{
    public class UAE_UAQ_TaxStructureProvider : BaseTaxStructureProvider
    {
        protected override TaxChargeBag[] getTaxes()
        {
            return new[]
                       {
                           new TaxChargeBag(){Charge=10, IsTax=false, Name="Service Charge", ColName="SERVICECHARGE"},

                           new TaxChargeBag(){Charge=5, IsTax=true, Name="Tourism Fee", ColName="TOURISMFEE"},

                           new TaxChargeBag(){Charge=5, IsTax=true, Name="VAT", ColName="VAT"}
                       };
        }

        /// <summary>
        /// Decimal equality is exact, so only 0, 10 and 21 select catalogue bags, and anything else
        /// becomes one custom tax bag taken on the running total.
        /// </summary>
        public override TaxChargeBag[] getCharges(decimal vatcharge)
        {
            if (vatcharge == 0)
                return new[] { new TaxChargeBag() { Charge = 0 } };


            // 10 = two 5% taxes on the base, with no service charge under them.
            if (vatcharge == 10)
            {
                return new[]{
                    _Taxes[1],//5
                    _Taxes[2]//5
                };
            }

            // 21 = 10 service + 5% of 110 twice (5.5 + 5.5), returning the _Taxes array itself.
            if (vatcharge == 21)
            {
                return _Taxes;
            }

            return new[] { new TaxChargeBag() { Charge = vatcharge, Name = "Undefined TAX", ColName = "CUSTOMTAX", IsTax = true } };
        }

        public override TaxValueBag[] getTaxSturctureFromBase(decimal charge, decimal baseValue)
        {
            if ((_Taxes == null) || (_Taxes.Length == 0))
                return null;

            var usedTaxes = getCharges(charge);
            var taxValues = new List<TaxValueBag>();

            decimal position = baseValue;

            // First pass: non-tax bags, including the zero bag from getCharges, are taken on the
            // base and raise position.
            foreach (var taxChargeBag in usedTaxes.Where(x => x.IsTax == false))
            {
                var taxStructure = new TaxValueBag()
                                            {
                                                Base = baseValue,
                                                Charge = taxChargeBag.Charge,
                                                ColName = taxChargeBag.ColName,
                                                Name = taxChargeBag.Name,
                                                Value = Math.Round(baseValue*(taxChargeBag.Charge/100), 2, MidpointRounding.AwayFromZero),
                                                IsTax = taxChargeBag.IsTax
                                                    };

                position += taxStructure.Value;

                taxValues.Add(taxStructure);
            }

            // Second pass: Value comes from position, so taxes apply on top of service charges,
            // yet Base still records baseValue.
            foreach (var taxChargeBag in usedTaxes.Where(x => x.IsTax))
            {
                var taxStructure = new TaxValueBag()
                                            {
                                                Base = baseValue,
                                                Charge = taxChargeBag.Charge,
                                                ColName = taxChargeBag.ColName,
                                                Name = taxChargeBag.Name,
                                                Value = Math.Round(position * (taxChargeBag.Charge / 100), 2, MidpointRounding.AwayFromZero),
                                                IsTax = taxChargeBag.IsTax
                                                    };

                taxValues.Add(taxStructure);
            }

            return taxValues.ToArray();
        }
    }
}
