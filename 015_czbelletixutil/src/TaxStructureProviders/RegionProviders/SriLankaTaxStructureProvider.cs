/*
 * Sri Lankan provider with three parts: getTaxes lists the rates, getCharges maps a combined
 * percentage to the bags that make it up, and getTaxSturctureFromBase splits a base amount into
 * per-bag amounts. getTaxSturctureFromBase first calls getCharges, then applies the bags in a
 * fixed cascade: service charges, TDL, UCT and custom rates on the base, SSCL on base plus those,
 * and VAT last on the running total. Each combined percentage in getCharges is the total per 100
 * of base that this cascade yields, so the two methods must change together. The 31.8 combo skips
 * the cascade, and amounts round to 4 decimals, midpoint away from zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using cz.belletix.util.TaxStructureProviders.DataBags;

namespace cz.belletix.util.TaxStructureProviders.RegionProviders
{
    public class SriLankaTaxStructureProvider : BaseTaxStructureProvider
    {
        /// <summary>
        /// The rate comments on the _Taxes indexes in getCharges follow this order. Rates repeat
        /// (10 and 7.5 are both service charges, 1 is both TDL2 and UCT), so ColName is what tells
        /// entries apart.
        /// </summary>
        protected override TaxChargeBag[] getTaxes()
        {
            return new[]
                       {
                           new TaxChargeBag(){Charge=8, Name="Value Added Tax (VAT)", ColName="VAT", IsTax=true},
                           
                           new TaxChargeBag(){Charge=7.5M, Name="Service charge", ColName="SERVICECHARGE", IsTax=false},

                           new TaxChargeBag(){Charge=10, Name="Service charge", ColName="SERVICECHARGE2", IsTax=false},

                           new TaxChargeBag(){Charge=1.01M, Name="Tourism Development Levy (TDL)", ColName="TDL", IsTax=true},

                           new TaxChargeBag(){Charge=12, Name="Value Added Tax (VAT)", ColName="VAT2", IsTax=true},

                           new TaxChargeBag(){Charge=1, Name="Tourism Development Levy - TDL (subject to VAT)", ColName="TDL2", IsTax=true},

                           new TaxChargeBag(){Charge=15, Name="Value Added Tax (VAT)", ColName="VAT3", IsTax=true},

                           new TaxChargeBag(){Charge=2.5M, Name="Social Security Contribution Levy (SSCL)", ColName="SSCL", IsTax=true},

                           new TaxChargeBag(){Charge=18, Name="Value Added Tax (VAT)", ColName="VAT4", IsTax=true},

                           new TaxChargeBag(){Charge=1, Name="UCT", ColName="UCT", IsTax=true}
                       };
        }

        /// <summary>
        /// Decimal equality is exact, so only the listed values select a combo, and any other value
        /// falls through to a single custom bag. Each combo value below is the per-100 total that
        /// the cascade in getTaxSturctureFromBase produces for its bags.
        /// </summary>
        public override TaxChargeBag[] getCharges(decimal vatcharge)
        {
            // Zero yields one bag with only Charge set: Name and ColName stay null and IsTax is
            // false, so the base split gives it a zero Value in its first loop.
            if (vatcharge == 0)
                return new[] { new TaxChargeBag() { Charge = 0 } };

            // A single catalogued rate wins before any combo check; 15 returns only VAT3 rather
            // than a combo, and 1 only its first entry TDL2, not UCT as well.
            if (_Taxes.Any(x => x.Charge == vatcharge))
            {
                return new[] { _Taxes.First(x => x.Charge == vatcharge) };
            }



            // 8.51 = 7.5 service charge + 1.01 TDL; neither is taxed by the other, so it is a
            // plain sum.
            if (vatcharge == 8.51M)
            {
                return new[]{
                    _Taxes[1],//7.5%
                    _Taxes[3]//1.01%
                };
            }

            // 16.1 = 7.5 service + 8% VAT on 107.5 (8.6), because VAT is applied after the service
            // charge.
            if (vatcharge == 16.1M)
            {
                return new[]{
                    _Taxes[0],//8%
                    _Taxes[1]//7.5%
                };
            }

            // 11.01 = 10 service + 1.01 TDL, a plain sum.
            if (vatcharge == 11.01M)
            {
                return new[]{
                    _Taxes[2],//10%
                    _Taxes[3]//1.01%
                };
            }

            // 11 = 10 service + 1 from TDL2.
            if (vatcharge == 11M)
            {
                return new[]{
                    _Taxes[2],//10%
                    _Taxes[5]//1%
                };
            }

            // 18.8 = 10 service + 8% VAT on 110 (8.8).
            if (vatcharge == 18.8M)
            {
                return new[]
                           {
                               _Taxes[0], //8%
                               _Taxes[2]//10%
                           };
            }

            // 9.0908 = 1.01 TDL + 8% of 101.01 (8.0808); 9.09 accepts the same combo given to two
            // decimals.
            if (vatcharge == 9.0908M || vatcharge == 9.09M)
                return new[]
                           {
                               _Taxes[0],//8%
                               _Taxes[3]//1.01%
                           };


            // 16.15 = 1 TDL2 + 15% VAT on 101 (15.15).
            if (vatcharge == 16.15M)
                return new[]
                           {
                               _Taxes[6],//15%
                               _Taxes[5]//1%
                           };


            // 17.1908 = 7.5 + 1.01 = 8.51, then 8% of 108.51 (8.6808); 17.19 is the two-decimal
            // form.
            if (vatcharge == 17.1908M || vatcharge == 17.19M)
                return new[]
                           {
                               _Taxes[0],//8%
                               _Taxes[1],//7.5%
                               _Taxes[3]//1.01%
                           };

            // 19.8908 = 10 + 1.01 = 11.01, then 8% of 111.01 (8.8808); 19.89 is the two-decimal
            // form.
            if (vatcharge == 19.8908M || vatcharge == 19.89M)
                return new[]
                           {
                               _Taxes[0],//8%
                               _Taxes[2],//10%
                               _Taxes[3]//1.01%
                           };

            // 23.2 = 10 service + 12% VAT on 110 (13.2).
            if (vatcharge == 23.2M)
                return new[]
                           {
                               _Taxes[2],//10%
                               _Taxes[4]//12%
                           };


            // 26.5 = 10 service + 15% VAT on 110 (16.5).
            if (vatcharge == 26.5M)
                return new[]
                           {
                               _Taxes[6],//15%
                               _Taxes[2]//10%
                           };


            // 27.65 = 10 + 1 = 11, then 15% of 111 (16.65).
            if (vatcharge == 27.65M)
                return new TaxChargeBag[]
                           {
                               _Taxes[6],//15%
                               _Taxes[5],//1%                               
                               _Taxes[2]//10%
                           };


            // With base 100: service 10 gives 110, SSCL 2.5% of 110 adds 2.75 to give 112.75, and
            // VAT 15% of that is 16.9125; the total is 29.6625.
            if (vatcharge == 29.6625M)
                return new TaxChargeBag[]
                           {
                               _Taxes[2],//10%
                               _Taxes[7],//2.5%                               
                               _Taxes[6]//15%
                           };

            // 29.8 = 10 service + 18% VAT on 110 (19.8).
            if (vatcharge == 29.8M)
                return new TaxChargeBag[]
                           {
                               _Taxes[2],//10%
                               _Taxes[8]//18%
                           };


            // With base 100: 10 service, SSCL 2.75 on 110, then VAT 18% of 112.75 (20.295); the
            // total is 33.045.
            if (vatcharge == 33.045M)
                return new TaxChargeBag[]
                           {
                               _Taxes[2],//10%
                               _Taxes[7],//2.5%                               
                               _Taxes[8]//18%
                           };


            // 30.98 = 10 + 1 = 11, then 18% of 111 (19.98).
            if (vatcharge == 30.98M)
                return new TaxChargeBag[]
                           {
                               _Taxes[2],//10%
                               _Taxes[5],//1%                               
                               _Taxes[8]//18%
                           };

            // 31.8 = 10 + 18% of 110 (19.8) + 1 + 1, with VAT not charged on TDL2 or UCT.
            // getTaxSturctureFromBase therefore sends 31.8 to the special combo and never splits
            // this list.
            if (vatcharge == 31.8M)
                return new TaxChargeBag[]
                           {
                               _Taxes[2],//10%
                               _Taxes[5],//1%                               
                               _Taxes[8],//18%
                               _Taxes[9]//1%
                           };


            // With base 100: 11.01, SSCL 2.7753 (rounded) on 111.01, then VAT 20.4814 on 113.7853;
            // the total is 34.2667, which this three-decimal value stands for.
            if (vatcharge == 34.267M)
                return new TaxChargeBag[]
                           {
                               _Taxes[2],//10%
                               _Taxes[3],//1.01%
                               _Taxes[7],//2.5%                               
                               _Taxes[8]//18%
                           };

            // With base 100: 11, SSCL 2.775 on 111, then VAT 20.4795 on 113.775; the total is
            // 34.2545.
            if (vatcharge == 34.2545M)
                return new TaxChargeBag[]
                           {
                               _Taxes[2],//10%
                               _Taxes[5],//1%
                               _Taxes[7],//2.5%                               
                               _Taxes[8]//18%
                           };



            // Unlisted rates become one custom tax bag. Unless its rate is one the base split
            // holds back, it is taken on the original base.
            return new[] { new TaxChargeBag() { Charge = vatcharge, Name = "Undefined TAX", ColName = "CUSTOMTAX", IsTax = true } };
        }

        /// <summary>
        /// Splits a base for 31.8 alone. The service charge is taken on the base, VAT on base plus
        /// service only, and TDL and UCT each on the base: 100 gives 10 + 19.8 + 1 + 1 = 31.8. The
        /// general cascade would put TDL and UCT under VAT and reach 32.16. Any other charge throws
        /// ApplicationException. The result order here is service, VAT, TDL, UCT.
        /// </summary>
        private TaxValueBag[] getTaxStructureSpecialComboFromBase(decimal charge, decimal baseValue)
        {
            if (charge != 31.8M)
                throw new ApplicationException("Bad charge for special combo:"+charge);

            var taxValues = new List<TaxValueBag>();

            var serviceChargeP = 10M;
            var TDL = 1M;
            var vat = 18M;
            var ucv = 1M;

            // The rounded service amount is reused below as part of the VAT base.
            var serviceChargeValue = Math.Round(baseValue*(serviceChargeP/100), 4, MidpointRounding.AwayFromZero);
            taxValues.Add(new TaxValueBag()
                        {
                            Base = baseValue,
                            Charge = serviceChargeP,
                            IsTax = false,
                            ColName =  "SERVICECHARGE2",
                            Name = "Service charge",
                            Value = serviceChargeValue
                        });


            // VAT is taken on base plus service, leaving out TDL and UCT, and is listed second
            // here, not last.
            taxValues.Add(new TaxValueBag()
                        {
                            Base = (baseValue +serviceChargeValue ),
                            Charge = vat,
                            IsTax = true,
                            ColName =  "VAT4",
                            Name = "Value Added Tax (VAT)",
                            Value = Math.Round((baseValue + serviceChargeValue) * (vat / 100), 4, MidpointRounding.AwayFromZero)
                        });


            // ColName matches the catalogue's 1% TDL2 entry, but Name is set here on its own.
            taxValues.Add(new TaxValueBag()
                        {
                            Base = baseValue,
                            Charge = TDL,
                            IsTax = true,
                            ColName =  "TDL2",
                            Name = "TDL",
                            Value = Math.Round(baseValue  * (TDL / 100), 4, MidpointRounding.AwayFromZero)
                        });


            // UCT is taken on the plain base, like TDL.
            taxValues.Add(new TaxValueBag()
                        {
                            Base = baseValue,
                            Charge = ucv,
                            IsTax = true,
                            ColName =  "UCT",
                            Name = "UCT",
                            Value = Math.Round(baseValue * (ucv / 100), 4, MidpointRounding.AwayFromZero)
                        });
            return taxValues.ToArray();
        }

        /// <summary>
        /// Returns null rather than an empty array when the catalogue is null or empty. Otherwise
        /// it applies the getCharges bags in three ordered stages around the running total
        /// position.
        /// </summary>
        public override TaxValueBag[] getTaxSturctureFromBase(decimal charge, decimal baseValue)
        {
            if ((_Taxes == null) || (_Taxes.Length == 0))
                return null;

            // 31.8 is checked before getCharges, since its VAT must not include TDL and UCT.
            if (charge ==31.8M )
                return getTaxStructureSpecialComboFromBase(charge, baseValue);

            var usedTaxes = getCharges(charge);
            var taxValues = new List<TaxValueBag>();

            // Running total that each stage adds its amounts to; SSCL and VAT are taken on it.
            decimal position = baseValue;

            //firstly we count with taxes
            foreach (var taxChargeBag in usedTaxes.Where(x => (x.Charge != 8) && (x.Charge != 12) && (x.Charge != 15) && (x.Charge != 2.5M) && (x.Charge != 18)))
            {
                // This loop's filter keeps service charges, TDL, UCT, custom rates and the zero
                // bag. Each is taken on the original base, not on position, and then added to
                // position.
                var taxValue = Math.Round(baseValue * (taxChargeBag.Charge / 100), 4, MidpointRounding.AwayFromZero);

                var taxStructure = new TaxValueBag()
                                            {
                                                Base = baseValue,
                                                Charge = taxChargeBag.Charge,
                                                ColName = taxChargeBag.ColName,
                                                Name = taxChargeBag.Name,
                                                IsTax = taxChargeBag.IsTax,
                                                Value = taxValue
                                                    };
                taxValues.Add(taxStructure);
                position += taxValue;
            }

            // SSCL is taken on base plus the first-stage amounts: with base 100 and a 10 service
            // charge that is 2.5% of 110, or 2.75.
            TaxChargeBag firstTax = usedTaxes.FirstOrDefault(x => x.Charge == 2.5M); // SSCL for Sri Lanka
            
            if (firstTax != null)
            {
                var taxValue = Math.Round(position * (firstTax.Charge / 100), 4, MidpointRounding.AwayFromZero);

                var taxStructure = new TaxValueBag()
                {
                    Base = position,
                    Charge = firstTax.Charge,
                    ColName = firstTax.ColName,
                    Name = firstTax.Name,
                    IsTax = firstTax.IsTax,
                    Value = taxValue
                };
                position += taxValue;
                taxValues.Add(taxStructure);
            }




            // Only the first VAT-rate bag is used; no listed combo holds more than one. The 2.5
            // bag was already handled above.
            var vaTax = usedTaxes.FirstOrDefault(x => ((x.Charge == 8) || (x.Charge == 12) || (x.Charge == 15) || (x.Charge == 18)));

            // Combos without VAT end with the first-stage and SSCL amounts.
            if (vaTax == null)
                return taxValues.ToArray();

            // VAT is taken last on position, which includes SSCL, so each VAT combo value in
            // getCharges carries VAT on those amounts.
            var vaValue = Math.Round(position * (vaTax.Charge / 100), 4, MidpointRounding.AwayFromZero);

            var vaStructure = new TaxValueBag()
            {
                Base = position,
                Charge = vaTax.Charge,
                ColName = vaTax.ColName,
                Name = vaTax.Name,
                IsTax = vaTax.IsTax,
                Value = vaValue
            };

            taxValues.Add(vaStructure);
            return taxValues.ToArray();


        }
    }
}
