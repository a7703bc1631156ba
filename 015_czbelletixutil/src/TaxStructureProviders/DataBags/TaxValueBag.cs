/*
 * Rate entry extended with its computed amount Value and the Base it applied to.
 */
namespace cz.belletix.util.TaxStructureProviders.DataBags
{
    public class TaxValueBag : TaxChargeBag
    {
        #region Properties

        public decimal Value { get; set; }
        public decimal Base { get; set; }

        #endregion
    }
}
