/*
 * One rate entry: display Name, percent Charge, column key ColName, and IsTax separating taxes
 * from service charges.
 */
using System;

namespace cz.belletix.util.TaxStructureProviders.DataBags
{
    public class TaxChargeBag
    {
        #region Properties

        public string Name { get; set; }
        public decimal Charge { get; set; }
        public string ColName { get; set; }
        public Boolean IsTax { get; set; }
        #endregion
    }
}
