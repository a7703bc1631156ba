/*
 * Country charge tables that map a combined percentage to an ordered list of component charges and
 * turn that list into value lines. The cumulative provider compounds the components. From a base,
 * each charge is applied to the running total. From a gross price, the charges are removed in
 * reverse order, each from what remains. Each country class supplies its table through getTaxes,
 * and each one except the Philippine class decodes the combined rate in getCharges by matching
 * hard-coded sums and indexing the table by position. The two UAE providers add non-tax charges on
 * the net base and then apply taxes on that base or on base plus service.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using cz.belletix.util.TaxStructureProviders.DataBags;

namespace cz.belletix.util.TaxStructureProviders
{
    public class CumulativeTaxStructureProvider : TaxStructureProviderBase
    {


        public override TaxValueBag[] getTaxSturctureFromPrice(decimal charge, decimal price)
        {
            //  no taxes : return null
            if (_Taxes == null || _Taxes.Length == 0) { return null; }


            // The order is reversed because the price holds compounded charges, so the charge
            // applied last on the base must be removed first. For IDN at 21 (service 10 then tax
            // 10), price 121 loses 121*10/110 = 11 of tax, leaving 110. It then loses 110*10/110 =
            // 10 of service, leaving 100. Unlike the base provider, this method does not catch a
            // failure in getCharges.
            IEnumerable<TaxChargeBag> charges = getCharges(charge).Reverse();

            //  get matching value struct.TaxValueBag
            List<TaxValueBag> tvlst = new List<TaxValueBag>();

            // This is the running gross amount. It starts at the price and shrinks by each charge
            // extracted.
            decimal baseValue = price;

            foreach (TaxChargeBag cbag in charges)
            {
                // Zero-rate bags add no line. A zero combined rate in the country providers
                // therefore gives an empty array, not null.
                if (!(cbag.Charge == Decimal.Zero))
                {
                    // The charge's inclusive share, charge/(100+charge), is taken from the running
                    // amount and rounded to cents away from zero. Base records what is left after
                    // this charge.
                    decimal tvalue = Math.Round(baseValue * (cbag.Charge / (100m + cbag.Charge)), 2, MidpointRounding.AwayFromZero);
                    tvlst.Add(new TaxValueBag()
                    {
                        Value = tvalue,
                        Base = baseValue - tvalue,
                        Charge = cbag.Charge,
                        ColName = cbag.ColName,
                        IsTax = cbag.IsTax,
                        Name = cbag.Name
                    });
                    // Later charges in the reversed order are extracted from this reduced amount.
                    baseValue -= tvalue;
                }
            }
            return tvlst.ToArray();
        }


        /// <summary>
        /// This method returns null only when the table is empty. In the country providers an
        /// unlisted rate still produces one line, through the Undefined TAX fallback in getCharges.
        /// </summary>
        public override TaxValueBag[] getTaxSturctureFromBase(decimal charge, decimal baseValue)
        {
            //  no taxes : return null
            if (_Taxes == null || _Taxes.Length == 0) { return null; }


            // The compounding follows the order getCharges returns, so that order decides which
            // charge is applied on top of which.
            TaxChargeBag[] charges = getCharges(charge);

            //  get matching value struct.TaxValueBag
            List<TaxValueBag> tvlst = new List<TaxValueBag>();

            decimal basv = baseValue;

            foreach (TaxChargeBag cbag in charges)
            {
                if (!(cbag.Charge == Decimal.Zero))
                {
                    // Each charge is a plain percentage of the running base. For IDN 18.8 from
                    // base 100, service is 8.00, then tax is 10% of 108 = 10.80, totalling 18.80.
                    decimal tvalue = Math.Round( basv * (cbag.Charge / 100m), 2, MidpointRounding.AwayFromZero);
                    tvlst.Add(new TaxValueBag() 
                             { Value = tvalue, Base = basv
                             , Charge = cbag.Charge, ColName = cbag.ColName, Name = cbag.Name, IsTax = cbag.IsTax });
                    // This is the compounding step: the next charge is computed on the base plus
                    // all charges so far.
                    basv += tvalue;
                }
            }
            return tvlst.ToArray();
        }
    }



    /// <summary>
    /// Uses the non-compounding base provider and its inherited getCharges, so all four components
    /// are taken from the same net base.
    /// </summary>
    public class PhilippinesTaxStructureProvider : BaseTaxStructureProvider
    {
        protected override TaxChargeBag[] getTaxes()
        {
            // The two service charge rows share a name and differ only in ColName and rate, so
            // ColName is what keeps their value lines apart.
            return new TaxChargeBag[] 
            { 
                new TaxChargeBag( ){ Charge = 12m, Name = "VAT", ColName="VAT", IsTax=true },
                new TaxChargeBag( ){ Charge = 10m, Name = "Service charge", ColName="SERVICECHARGE", IsTax=false },
                new TaxChargeBag( ){ Charge = 5m, Name = "Service charge", ColName="SERVICECHARGE2", IsTax=false },
                new TaxChargeBag( ){ Charge = 2.4m, Name = "Local tax", ColName="LOCALTAX", IsTax = false }
            };
        }
    }

    /// <summary>
    /// A compounding provider. Its recognised combined rates are compounded totals, for example 21
    /// = 10 of service + 11 of tax (10% of 110).
    /// </summary>
    public class IDN_TaxStructureProvider : CumulativeTaxStructureProvider
    {
        protected override TaxChargeBag[] getTaxes()
        {
            // getCharges refers to these rows by index, so inserting or reordering entries changes
            // which charges each combined rate selects.
            return new TaxChargeBag[] 
            { 
                new TaxChargeBag( ){ Charge = 5m, Name = "Service charge", ColName="SERVICECHARGE", IsTax=false },
                new TaxChargeBag( ){ Charge = 8m, Name = "Service charge", ColName="SERVICECHARGE2", IsTax=false },
                new TaxChargeBag( ){ Charge = 10m, Name = "Service charge", ColName="SERVICECHARGE3", IsTax=false },
                new TaxChargeBag() { Charge=10m, Name="TAX", ColName="TAX", IsTax=true },
                new TaxChargeBag() { Charge=11m, Name="TAX", ColName="TAX3", IsTax=true },
                new TaxChargeBag( ){ Charge = 12.5m, Name = "TAX", ColName="TAX2", IsTax=true },
                new TaxChargeBag( ){ Charge = 21.1m, Name = "Other", ColName="OTHER_TAX", IsTax = false }
            };
        }

        /// <summary>
        /// The method chains exact decimal comparisons. Any rate not listed falls through to a
        /// single Undefined TAX bag that carries the whole rate under the CUSTOMTAX column.
        /// </summary>
        public override TaxChargeBag[] getCharges(decimal vatcharge)
        {

            if (vatcharge == Decimal.Zero)
            {
                // A zero rate maps to one zero bag. The structure methods skip it, so the result
                // is empty rather than the undefined-tax fallback.
                return new TaxChargeBag[] { new TaxChargeBag() { Charge = Decimal.Zero } };
            }
            else
                //  GVA 10%
                if (vatcharge == 10m)
                {
                    return new TaxChargeBag[] { _Taxes[3] };
                }
                else
                    //  GVA 11%
                    if (vatcharge == 11m)
                    {
                        return new TaxChargeBag[] { _Taxes[4] };
                    }
                    else
                        //  TAX 12.5%
                        if (vatcharge == 12.5m)
                        {
                            return new TaxChargeBag[] { _Taxes[5] };
                        }
                        else
                            //  Service 5% + GVA 10%
                            if (vatcharge == 15.5m)
                            {
                                // Service comes first and tax second, so the tax compounds on the
                                // service: 5 + 10% of 105 = 15.5.
                                return new TaxChargeBag[] { _Taxes[0], _Taxes[3] };
                            }
                            else
                                //  Service 8% + GVA 10%
                                if (vatcharge == 18.8m)
                                {
                                    return new TaxChargeBag[] { _Taxes[1], _Taxes[3] };
                                }
                                else
                                    //  Service 10% + GVA 10%
                                    if (vatcharge == 21m)
                                    {
                                        // 10 of service + 10% of 110 = 21.
                                        return new TaxChargeBag[] { _Taxes[2], _Taxes[3] };
                                    }
                                    else
                                        //  Other Tax 21.1%
                                        if (vatcharge == 21.1m)
                                        {
                                            // 21.1 is a single row of its own, not a sum, so it is
                                            // checked separately from the nearby 21.
                                            return new TaxChargeBag[] { _Taxes[6] };
                                        }
                                        else

                                            //  Service 10% + GVA 11%
                                            if (vatcharge == 22.1m)
                                            {
                                                // 10 of service + 11% of 110 = 22.1.
                                                return new TaxChargeBag[] { _Taxes[2], _Taxes[4] };
                                            }
                                            else

                                                //  Service 10% + TAX 12.5%
                                                if (vatcharge == 23.75m)
                                                {
                                                    // 10 of service + 12.5% of 110 = 23.75.
                                                    return new TaxChargeBag[] { _Taxes[2], _Taxes[5] };
                                                }


            //  return default value

            return new TaxChargeBag[] { new TaxChargeBag() { Charge = vatcharge, Name = "Undefined TAX", ColName = "CUSTOMTAX", IsTax = true } };
        }
    }

    public class NepalTaxStructureProvider : CumulativeTaxStructureProvider
    {
        protected override TaxChargeBag[] getTaxes()
        {
            return new TaxChargeBag[] 
            { 
                new TaxChargeBag( ){ Charge = 10m, Name = "Service charge", ColName="SERVICECHARGE", IsTax=false },
                new TaxChargeBag() { Charge=13m, Name="VAT", ColName="VAT", IsTax=true }
            };
        }
        /// <summary>
        /// A rate equal to a table row is returned directly. Otherwise only 24.3 is decoded, and
        /// any other rate becomes one Undefined TAX bag.
        /// </summary>
        public override TaxChargeBag[] getCharges(decimal vatcharge)
        {

            if (vatcharge == Decimal.Zero)
            {
                return new TaxChargeBag[] { new TaxChargeBag() { Charge = Decimal.Zero } };
            }
            else
            {
                // Where returns every row with that rate, so two rows sharing a rate would both be
                // returned and would compound.
                TaxChargeBag[] curr_charges = _Taxes.Where(x => x.Charge == vatcharge).ToArray();
                if (curr_charges.Any())
                {
                    return curr_charges;
                }
                else
                    //  Service 10% + VAT 13%
                    if (vatcharge == 24.3m)
                    {
                        // 10 of service + 13% of 110 = 24.3.
                        return new TaxChargeBag[] { _Taxes[0], _Taxes[1] };
                    }
            }
            //  return default value

            return new TaxChargeBag[] { new TaxChargeBag() { Charge = vatcharge, Name = "Undefined TAX", ColName = "CUSTOMTAX", IsTax = true } };
        }
    }

    public class LaosTaxStructureProvider : CumulativeTaxStructureProvider
    {
        protected override TaxChargeBag[] getTaxes()
        {
            return new TaxChargeBag[] 
            { 
                new TaxChargeBag( ){ Charge = 10m, Name = "Service charge", ColName="SERVICECHARGE", IsTax=false },
                new TaxChargeBag( ){ Charge = 7m, Name = "VAT", ColName="VAT", IsTax=true },
                new TaxChargeBag( ){ Charge = 10m, Name = "VAT", ColName="VAT2", IsTax=true }
            };
        }

        /// <summary>
        /// Matching is done by hand here because service and VAT2 both have rate 10, and a table
        /// lookup would return both rows.
        /// </summary>
        public override TaxChargeBag[] getCharges(decimal vatcharge)
        {

            if (vatcharge == Decimal.Zero)
            {
                return new TaxChargeBag[] { new TaxChargeBag() { Charge = Decimal.Zero } };
            }
            else
                //  VAT 10%
                if (vatcharge == 10m)
                {
                    // A bare 10 is read as VAT (the VAT2 column), not as the service charge. A
                    // bare 7 is not listed and falls through to the Undefined TAX bag.
                    return new TaxChargeBag[] { _Taxes[2] };
                }
                else
                    //  Service 10% + VAT 7%
                    if (vatcharge == 17.7m)
                    {
                        // 10 of service + 7% of 110 = 17.7.
                        return new TaxChargeBag[] { _Taxes[0], _Taxes[1] };
                    }
                    else
                        //  Service 10% + VAT 10%
                        if (vatcharge == 21m)
                        {
                            // 10 of service + 10% of 110 = 21.
                            return new TaxChargeBag[] { _Taxes[0], _Taxes[2] };
                        }




            //  return default value

            return new TaxChargeBag[] { new TaxChargeBag() { Charge = vatcharge, Name = "Undefined TAX", ColName = "CUSTOMTAX", IsTax = true } };
        }




    }

    public class VNMTaxStructureProvider : CumulativeTaxStructureProvider
    {
        protected override TaxChargeBag[] getTaxes()
        {
            return new TaxChargeBag[] 
            { 
                new TaxChargeBag( ){ Charge = 5m, Name = "Service charge", ColName="SERVICECHARGE", IsTax=false },
                new TaxChargeBag( ){ Charge = 8m, Name = "VAT", ColName="VAT2", IsTax=true },
                new TaxChargeBag( ){ Charge = 10m, Name = "VAT", ColName="VAT", IsTax=true }
            };
        }

        public override TaxChargeBag[] getCharges(decimal vatcharge)
        {

            if (vatcharge == Decimal.Zero)
            {
                return new TaxChargeBag[] { new TaxChargeBag() { Charge = Decimal.Zero } };
            }
            else
            {
                // The table match comes first, so 5, 8 and 10 each map to one row, and only the
                // combined sums reach the branches below.
                TaxChargeBag[] curr_charges = _Taxes.Where(x => x.Charge == vatcharge).ToArray();
                if (curr_charges.Any())
                {
                    return curr_charges;
                }
                else

                    //  Service 5% + VAT 8%
                    if (vatcharge == 13.4m)
                    {
                        // 5 of service + 8% of 105 = 13.4.
                        return new TaxChargeBag[] { _Taxes[0], _Taxes[1] };
                    }
                    else
                        //  Service 5% + VAT 10%
                        if (vatcharge == 15.5m)
                        {
                            // 5 of service + 10% of 105 = 15.5.
                            return new TaxChargeBag[] { _Taxes[0], _Taxes[2] };
                        }
            }



            //  return default value

            return new TaxChargeBag[] { new TaxChargeBag() { Charge = vatcharge, Name = "Undefined TAX", ColName = "CUSTOMTAX", IsTax = true } };
        }




    }

    /// <summary>
    /// The price method is inherited, and it divides by 100 + charge before calling this class's
    /// own base method. So price 122.5 at 22.5 gives base 100, which is then split by the rules
    /// below.
    /// </summary>
    public class UAE_RAK_TaxStructureProvider : BaseTaxStructureProvider
    {
        protected override TaxChargeBag[] getTaxes()
        {
            return new TaxChargeBag[] 
            { 
                new TaxChargeBag( ){ Charge = 10m, IsTax=false, Name = "Service charge", ColName="SERVICECHARGE" },
                new TaxChargeBag( ){ Charge = 7m, IsTax=true, Name = "Destination fee", ColName="DESTINATIONFEE" },
                new TaxChargeBag( ){ Charge = 5m, IsTax=true, Name = "VAT", ColName="VAT" }
            };
        }

        /// <summary>
        /// The sums assume the fee does not compound but VAT does: 15.5 = 10 + 5% of 110, 17.5 = 10
        /// + 7% of 100, and 22.5 = 10 + 7 + 5.5.
        /// </summary>
        public override TaxChargeBag[] getCharges(decimal vatcharge)
        {


            if (vatcharge == Decimal.Zero)
            {
                return new TaxChargeBag[] { new TaxChargeBag() { Charge = Decimal.Zero } };
            }
            else
            {
                TaxChargeBag[] curr_charges = _Taxes.Where(x => x.Charge == vatcharge).ToArray();
                if (curr_charges.Any())
                {
                    return curr_charges;
                }
                else
                        //  Service 10% + VAT 5%
                        if (vatcharge == 15.5m)
                    {
                        return new TaxChargeBag[] { _Taxes[0], _Taxes[2] };
                    }
                    else
                            //  Service 10% + Destination fee 7%
                            if (vatcharge == 17.5m)
                    {
                        return new TaxChargeBag[] { _Taxes[0], _Taxes[1] };
                    }
                    else
                                //  Service 10% + Destination fee 7% + VAT 5%
                                if (vatcharge == 22.5m)
                    {
                        // This returns the whole table in its stored order. The base method then
                        // separates non-tax and tax rows by IsTax.
                        return _Taxes;
                    }

            }

            //  return default value

            return new TaxChargeBag[] { new TaxChargeBag() { Charge = vatcharge, Name = "Undefined TAX", ColName = "CUSTOMTAX", IsTax = true } };
        }

        public override TaxValueBag[] getTaxSturctureFromBase(decimal charge, decimal baseValue)
        {
            //  no taxes : return null

            if (_Taxes == null || _Taxes.Length == 0) { return null; }

            //  get maching charges
            TaxChargeBag[] charges = getCharges(charge);

            //  get matching value struct.TaxValueBag
            List<TaxValueBag> tvlst = new List<TaxValueBag>();


            // _base collects base plus non-tax charges for VAT, while baseValue stays the net
            // base.
            decimal _base = baseValue;

            foreach (TaxChargeBag cbag in charges)
            {
                //  not taxes
                if (!(cbag.Charge == Decimal.Zero) && !cbag.IsTax)
                {


                    // Non-tax charges each use the net base, not _base, so several non-tax rows
                    // would not compound on each other.
                    decimal tvalue = Math.Round(baseValue * (cbag.Charge / 100m), 2, MidpointRounding.AwayFromZero);
                    _base += tvalue;

                    tvlst.Add(new TaxValueBag()
                             {
                                 Value = tvalue,
                                 Base = baseValue,
                                 Charge = cbag.Charge,
                                 ColName = cbag.ColName,
                                 IsTax = cbag.IsTax,
                                 Name = cbag.Name
                             });
                }
            }



            //  taxes
            IEnumerable<TaxChargeBag> taxes = charges.Where(x => x.IsTax);
            if (taxes == null)
            {
                return tvlst.ToArray();
            }

            // Taxes are processed only after all non-tax charges, whatever their position in the
            // charge list.
            foreach (TaxChargeBag cbag in taxes)
            {
                if (!(cbag.Charge == Decimal.Zero))
                {
                    // A tax of exactly 7 is taken on the net base, and any other tax on base plus
                    // service. For base 100 at 22.5 this gives service 10.00, fee 7.00 on 100, and
                    // VAT 5.50 on 110.
                    decimal parity = cbag.Charge == 7 ? baseValue : _base;

                    decimal tvalue = Math.Round(parity * (cbag.Charge / 100m), 2, MidpointRounding.AwayFromZero);

                    tvlst.Add(new TaxValueBag()
                             {
                                 Value = tvalue,
                                 Base = parity,
                                 Charge = cbag.Charge,
                                 ColName = cbag.ColName,
                                 IsTax = cbag.IsTax,
                                 Name = cbag.Name
                             });
                }
            }


            return tvlst.ToArray();
        }
    }

    /// <summary>
    /// Identical rules to the RAK provider, with a municipality fee in place of the destination
    /// fee, which also uses rate 7.
    /// </summary>
    public class UAETaxStructureProvider : BaseTaxStructureProvider
    {
        protected override TaxChargeBag[] getTaxes()
        {
            return new TaxChargeBag[] 
            { 
                new TaxChargeBag( ){ Charge = 10m, IsTax=false, Name = "Service charge", ColName="SERVICECHARGE" },
                new TaxChargeBag( ){ Charge = 7m, IsTax=true, Name = "Municipality fee", ColName="MUNICIPALITYFEE" },
                new TaxChargeBag( ){ Charge = 5m, IsTax=true, Name = "VAT", ColName="VAT" }
            };
        }

        /// <summary>
        /// The rates decode as 15.5 = 10 + 5% of 110, 17.5 = 10 + 7% of 100, and 22.5 = 10 + 7 +
        /// 5.5. Anything else, apart from a single table rate or zero, becomes one Undefined TAX
        /// bag.
        /// </summary>
        public override TaxChargeBag[] getCharges(decimal vatcharge)
        {


            if (vatcharge == Decimal.Zero)
            {
                return new TaxChargeBag[] { new TaxChargeBag() { Charge = Decimal.Zero } };
            }
            else
            {
                TaxChargeBag[] curr_charges = _Taxes.Where(x => x.Charge == vatcharge).ToArray();
                if (curr_charges.Any())
                {
                    return curr_charges;
                }
                else
                        //  Service 10% + VAT 5%
                        if (vatcharge == 15.5m)
                    {
                        return new TaxChargeBag[] { _Taxes[0], _Taxes[2] };
                    }
                    else
                            //  Service 10% + Municipality fee 7%
                            if (vatcharge == 17.5m)
                    {
                        return new TaxChargeBag[] { _Taxes[0], _Taxes[1] };
                    }
                    else
                                //  Service 10% + Municipality fee 7% + VAT 5%
                                if (vatcharge == 22.5m)
                    {
                        return _Taxes;
                    }

            }

            //  return default value

            return new TaxChargeBag[] { new TaxChargeBag() { Charge = vatcharge, Name = "Undefined TAX", ColName = "CUSTOMTAX", IsTax = true } };
        }

        public override TaxValueBag[] getTaxSturctureFromBase(decimal charge, decimal baseValue)
        {
            //  no taxes : return null

            if (_Taxes == null || _Taxes.Length == 0) { return null; }

            //  get maching charges
            TaxChargeBag[] charges = getCharges(charge);

            //  get matching value struct.TaxValueBag
            List<TaxValueBag> tvlst = new List<TaxValueBag>();


            // Net base plus non-tax charges, used as the VAT base below.
            decimal _base = baseValue;

            foreach (TaxChargeBag cbag in charges)
            {
                //  not taxes
                if (!(cbag.Charge == Decimal.Zero) && !cbag.IsTax)
                {


                    // Taken on the net base, so non-tax charges never compound on each other.
                    decimal tvalue = Math.Round(baseValue * (cbag.Charge / 100m), 2, MidpointRounding.AwayFromZero);
                    _base += tvalue;

                    tvlst.Add(new TaxValueBag()
                             {
                                 Value = tvalue,
                                 Base = baseValue,
                                 Charge = cbag.Charge,
                                 ColName = cbag.ColName,
                                 IsTax = cbag.IsTax,
                                 Name = cbag.Name
                             });
                }
            }



            //  taxes
            IEnumerable<TaxChargeBag> taxes = charges.Where(x => x.IsTax);
            if (taxes == null)
            {
                return tvlst.ToArray();
            }

            foreach (TaxChargeBag cbag in taxes)
            {
                if (!(cbag.Charge == Decimal.Zero))
                {
                    // The fee rate 7 uses the net base, and other taxes use base plus service.
                    // Changing the fee's rate in the table would move it onto the
                    // service-inclusive base.
                    decimal parity = cbag.Charge == 7 ? baseValue : _base;

                    decimal tvalue = Math.Round(parity * (cbag.Charge / 100m), 2, MidpointRounding.AwayFromZero);

                    tvlst.Add(new TaxValueBag()
                             {
                                 Value = tvalue,
                                 Base = parity,
                                 Charge = cbag.Charge,
                                 ColName = cbag.ColName,
                                 IsTax = cbag.IsTax,
                                 Name = cbag.Name
                             });
                }
            }


            return tvlst.ToArray();
        }
    }



}
