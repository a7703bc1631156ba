/*
 * Checks the regional tax providers: a rate is split into the region's named charges from either a
 * gross price or a base, an unsplittable rate becomes one CUSTOMTAX entry, and the same is done on
 * DataTable columns.
 */
using System;
using System.Data;
using System.Linq;
using cz.belletix.util.TaxStructureProviders;
using Xunit;

namespace Backend.Tests.Util015
{
    public class TaxStructureTests
    {
        [Fact]
        public void SplitsAPriceIntoTheRegionsNamedCharges()
        {
            var provider = TaxStructureProviderFactory.getTaxStructureProvider(eTaxStructureRegions.Africa);

            // A rate of 28 on a gross price of 128 gives a base of 128 / 1.28 = 100, split as 16 +
            // 10 + 2.
            var split = provider.getTaxSturctureFromPrice(28m, 128m);

            Assert.Equal(new[] { "VAT", "Service charge 10%", "Levy fee" }, split.Select(x => x.Name));
            Assert.Equal(new[] { 16m, 10m, 2m }, split.Select(x => x.Value));
            Assert.All(split, x => Assert.Equal(100m, x.Base));

            // Sri Lanka's 8.51 is 7.5 and the 1.01 levy
            var sriLanka = TaxStructureProviderFactory.getTaxStructureProvider(eTaxStructureRegions.SriLanka);
            // Here the arguments are the rate and the base, so each value is a share of 100.
            Assert.Equal(new[] { 7.5m, 1.01m }, sriLanka.getTaxSturctureFromBase(8.51m, 100m).Select(x => x.Value));
            // 1% is the TDL alone, though UCT has the same rate
            Assert.Equal(new[] { "TDL2" }, sriLanka.getTaxSturctureFromBase(1m, 100m).Select(x => x.ColName));
        }

        [Fact]
        public void ARateThatCannotBeSplitBecomesOneCustomTax()
        {
            var africa = TaxStructureProviderFactory.getTaxStructureProvider(eTaxStructureRegions.Africa);

            // Africa's charges give no split for 13, so 13% of 200 = 26 comes back as a single
            // entry.
            var split = africa.getTaxSturctureFromBase(13m, 200m);

            Assert.Equal("CUSTOMTAX", Assert.Single(split).ColName);
            Assert.Equal(26m, split[0].Value);
            // The Default region has no provider.
            Assert.Null(TaxStructureProviderFactory.getTaxStructureProvider(eTaxStructureRegions.Default));
        }

        [Fact]
        public void AddsTheChargesAsTableColumnsIncludingAnUnknownRate()
        {
            var table = new DataTable();
            table.Columns.Add("PRICE", typeof(decimal));
            table.Columns.Add("VAT", typeof(decimal));
            table.Rows.Add(117.7m, 17.7m);
            table.Rows.Add(130m, 30m);
            var thailand = TaxStructureProviderFactory.getTaxStructureProvider(eTaxStructureRegions.Thailand);

            // The arguments are the price column, the VAT column, a prefix for the new columns and
            // a flag; the second row's 30 on a price of 130 is 30% of 100, which Thailand cannot
            // split.
            var columns = thailand.AddTaxStructureToTable(table, "PRICE", "VAT", "T", false);

            Assert.Contains("T_CUSTOMTAX", columns);
            Assert.Equal(30m, table.Rows[1]["T_CUSTOMTAX"]);
            Assert.Equal("Service charge", thailand.getNameFromColName("T_SERVICECHARGE"));
        }

        [Fact]
        public void AddsServiceChargeToTheBaseAndTakesAMissingBaseAsZero()
        {
            var table = new DataTable();
            table.Columns.Add("BASE", typeof(decimal));
            table.Columns.Add("VAT", typeof(decimal));
            table.Rows.Add(DBNull.Value, 28m);
            table.Rows.Add(100m, 28m);

            // The second row's 28 includes a 10% service charge that is added to its base, taking
            // 100 to 110; the null base is read as 0 and stays 0.
            TaxStructureProviderFactory.getTaxStructureProvider(eTaxStructureRegions.Africa).EditRealTaxVatBaseTable(table, "BASE", "VAT");

            Assert.Equal(0m, table.Rows[0]["BASE"]);
            Assert.Equal(110m, table.Rows[1]["BASE"]);
        }
    }
}
