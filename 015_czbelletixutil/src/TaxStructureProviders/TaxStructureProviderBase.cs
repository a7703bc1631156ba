/*
 * Turns a region's list of tax and charge entries, supplied by overriding getTaxes, into name
 * lookups, rate splits and extra DataTable columns. Every public method reads the list through
 * _Taxes, which calls getTaxes anew on each access, and most return null when the list is null or
 * empty, as it is in this class itself. getCharges splits a combined rate into list entries, while
 * the two table methods rely on getTaxSturctureFromBase and getTaxSturctureFromPrice for per-row
 * amounts; both return null here, so rows stay untouched unless a subclass overrides them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using cz.belletix.util.TaxStructureProviders.DataBags;

namespace cz.belletix.util.TaxStructureProviders
{
    public class TaxStructureProviderBase
    {
        protected virtual TaxChargeBag[] getTaxes()
        {
            return null;
        }

        /// <summary>
        /// Calls getTaxes on every read, so each use within a method may get a freshly built array;
        /// entry order is whatever getTaxes returns.
        /// </summary>
        protected TaxChargeBag[] _Taxes
        {
            get
            {
                return getTaxes();
            }
        }

        public virtual string getNameFromColName(string colName)
        {
            if (_Taxes == null || _Taxes.Length == 0)
                return null;

            // Only the part after the first underscore is matched, so "AMT_VAT" is compared as
            // "VAT"; with an underscore at index 0, or none at all, the whole name is compared.
            int p = colName.IndexOf("_");
            var cn = (p > 0) ? colName.Substring(p + 1, colName.Length - (p + 1)) : colName;

            foreach (var tax in _Taxes)
            {
                if (cn == tax.ColName)
                {
                    return tax.Name;
                }
            }

            // Unmatched names come back unchanged, prefix included.
            return colName;
        }

        public virtual string getNameCharge(decimal charge)
        {
            if (_Taxes == null || _Taxes.Length == 0)
                return null;

            // The first entry with an equal rate wins, so a list with repeated rates always
            // reports the earlier name.
            foreach (var tax in _Taxes)
            {
                if (charge == tax.Charge)
                {
                    return tax.Name;
                }
            }

            return "Custom tax";
        }

        public virtual TaxChargeBag[] getCharges(decimal vatcharge)
        {
            if (_Taxes == null || _Taxes.Length == 0)
                return null;

            // A zero rate yields one bag carrying only Charge 0, with no name or column.
            if (vatcharge == 0)
                return new TaxChargeBag[] { new TaxChargeBag() { Charge = 0 } };

            var retlist = new List<TaxChargeBag>();
            decimal rd = vatcharge;

            // Greedy pass in list order: an entry is taken whenever it still fits in the remaining
            // rate. With rates 16, 10, 5, 2 and 18 requested, 16 is taken (2 left), 10 and 5 are
            // skipped and 2 is taken, giving [16, 2]; 15 gives [10, 5].
            foreach (TaxChargeBag charge in _Taxes)
            {
                if (rd - charge.Charge >= 0)
                {
                    rd = rd - charge.Charge;
                    retlist.Add(charge);
                    if (rd == 0)
                        break;
                }
            }

            // Any leftover means the greedy pass found no exact fit, e.g. 3 with the list above
            // leaves 1, so the whole rate becomes a single CUSTOMTAX entry and the partial list is
            // dropped.
            if (rd != 0)
            {
                return new TaxChargeBag[] { new TaxChargeBag() { Charge = vatcharge, IsTax = true, ColName = "CUSTOMTAX", Name = "Custom tax" } };
            }

            return retlist.ToArray();
        }

        public virtual decimal[] getAllChargesValue()
        {
            if (_Taxes == null || _Taxes.Length == 0)
                return null;

            return _Taxes.Select(x => x.Charge).ToArray();
        }
        public virtual String[] getAllChargeNames()
        {
            if (_Taxes == null || _Taxes.Length == 0)
                return null;
            return _Taxes.Select(x => x.Name).ToArray();
        }

        /// <summary>
        /// Unlike the other getters, this returns the list as is, including null, with no empty
        /// check.
        /// </summary>
        public virtual TaxChargeBag[] getAllCharges()
        {
            return _Taxes;
        }


        public virtual decimal[] getAllTaxChargesValue()
        {
            if (_Taxes == null || _Taxes.Length == 0)
                return null;

            return _Taxes.Where(x => x.IsTax).Select(x => x.Charge).ToArray();
        }
        public virtual String[] getAllTaxChargeNames()
        {
            if (_Taxes == null || _Taxes.Length == 0)
                return null;
            return _Taxes.Where(x => x.IsTax).Select(x => x.Name).ToArray();
        }

        public virtual TaxChargeBag[] getAllTaxCharges()
        {
            return _Taxes.Where(x => x.IsTax).ToArray();
        }

        /// <summary>
        /// Both structure methods return null in every case here; subclasses supply the per-value
        /// breakdown.
        /// </summary>
        public virtual TaxValueBag[] getTaxSturctureFromPrice(decimal charge, decimal price)
        {
            if (_Taxes == null || _Taxes.Length == 0)
                return null;

            return null;
        }

        public virtual TaxValueBag[] getTaxSturctureFromBase(decimal charge, decimal baseValue)
        {
            if (_Taxes == null || _Taxes.Length == 0)
                return null;

            return null;
        }

        /// <summary>
        /// Adds each non-tax amount (IsTax false) from the base-derived breakdown onto the row's
        /// base column, leaving tax amounts out.
        /// </summary>
        public virtual void EditRealTaxVatBaseTable(DataTable t, string baseCol, string chargeCol)
        {
            if (t == null || t.Rows.Count <= 0)
                return;


            //colsname
            var colsName = new List<string>();



            foreach (DataRow r in t.Rows)
            {
                var b = Util.ConvertDBDecimal(r[baseCol], 0);
                var c = Convert.ToDecimal(r[chargeCol]);

                TaxValueBag[] tx = getTaxSturctureFromBase(c, b);

                if (tx == null || tx.Length == 0)
                    continue;


                var notTax = tx.Where(x => !x.IsTax);

                if (notTax != null)
                    foreach (var n in notTax)
                    {
                        // Re-reads the cell each time so several non-tax amounts accumulate: a
                        // base of 100 with service values 10 and 5 ends at 115.
                        var bv = Util.ConvertDBDecimal(r[baseCol], 0);
                        r[baseCol] = bv + n.Value;
                    }


            }
        }


        /// <summary>
        /// Adds one decimal column per list entry, named nameCol plus an underscore plus ColName,
        /// and a nameCol_CUSTOMTAX column, then fills them per row. It returns the added names in
        /// list order with CUSTOMTAX last, or returns null before touching the table when the table
        /// has no rows or there is no list.
        /// </summary>
        public virtual string[] AddTaxStructureToTable(DataTable t, string valueCol, string chargeCol, string nameCol, bool isVatBase)
        {
            if (t == null || t.Rows.Count <= 0)
                return null;

            if (_Taxes == null || _Taxes.Length == 0)
                return null;

            //colsname
            var colsName = new List<string>();


            foreach (TaxChargeBag tax in _Taxes)
            {
                string taxColName = nameCol + "_" + tax.ColName;
                // DataTable rejects duplicate column names, so calling twice with the same
                // nameCol, or using a list with repeated ColName values, throws here.
                t.Columns.Add(taxColName, typeof(Decimal));
                colsName.Add(taxColName);
            }
            //custom tax
           
            string taxColName2 = nameCol + "_CUSTOMTAX" ;
            t.Columns.Add(taxColName2, typeof(Decimal));
            colsName.Add(taxColName2);


            foreach (DataRow r in t.Rows)
            {
                var v = Util.ConvertDBDecimal(r[valueCol], 0);
                var c = Convert.ToDecimal(r[chargeCol]);

                TaxValueBag[] tx = null;

                // isVatBase chooses whether valueCol is read as the amount before charges or as
                // the final price.
                if (isVatBase)
                {
                    tx = getTaxSturctureFromBase(c, v);
                }
                else
                {
                    tx = getTaxSturctureFromPrice(c, v);
                }
                if (tx == null || tx.Length == 0)
                    continue;

                foreach (TaxValueBag txb in tx)
                {
                    // Each returned ColName must match an added column or the assignment throws;
                    // cells for entries that are not returned stay DBNull.
                    r[nameCol + "_" + txb.ColName] = txb.Value;
                }


            }

            return colsName.ToArray();

        }
    }
}
