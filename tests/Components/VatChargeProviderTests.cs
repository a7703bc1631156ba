/*
 * Checks that VatChargeProvider returns the VAT charges valid on a given date, in ascending order,
 * when it is set up through an app.config section that points at an XML storage file. Each test
 * writes its own XML and config file into a fresh temporary folder. ChargesOn passes the config
 * path, the date and LookUp to ConfiguredDomain.Run, then casts what Run returns to VatCharge[].
 * LookUp reads a DateTime from ConfiguredDomain.Argument and stores the provider's answer in
 * ConfiguredDomain.Result.
 */
using System;
using System.IO;
using cz.ZentaVia.Components.Accountancy;
using Xunit;

namespace Backend.Tests.Components
{
    public class VatChargeProviderTests
    {
        /// <summary>
        /// Returns the path of the config file; the XML file sits beside it in the same folder.
        /// </summary>
        private static string WriteConfiguration(string charges)
        {
            // A new GUID folder per call keeps tests from reading each other's files.
            string dir = Path.Combine(Path.GetTempPath(), "vat-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string xmlFile = Path.Combine(dir, "VatCharges.xml");
            File.WriteAllText(xmlFile, "<VatCharges>" + charges + "</VatCharges>");
            string configFile = Path.Combine(dir, "app.config");
            // The config declares the ZentaVia section group with a VatChargeProvider section,
            // names the XML storage class as storageProvider, and passes the XML path as
            // "FileName=" in storageParams.
            File.WriteAllText(configFile,
                "<configuration><configSections><sectionGroup name=\"ZentaVia\">" +
                "<section name=\"VatChargeProvider\" type=\"cz.ZentaVia.Components.Accountancy.VatChargeProviderSettings, cz.ZentaVia.Components\" />" +
                "</sectionGroup></configSections><ZentaVia>" +
                "<VatChargeProvider storageProvider=\"cz.ZentaVia.Components.Accountancy.VatChargeStorageXml, cz.ZentaVia.Components\" storageParams=\"FileName=" + xmlFile + "\" />" +
                "</ZentaVia></configuration>");
            return configFile;
        }

        private static void LookUp()
        {
            // The cast throws if Argument does not hold a DateTime.
            ConfiguredDomain.Result = VatChargeProvider.Current.getVatCharges((DateTime)ConfiguredDomain.Argument);
        }

        private static decimal[] ChargesOn(string configFile, DateTime date)
        {
            VatCharge[] charges = (VatCharge[])ConfiguredDomain.Run(configFile, date, LookUp);
            // Only the charge values are kept, so assertions compare plain decimals in their
            // returned order.
            return Array.ConvertAll(charges, it => it.Charge);
        }

        [Fact]
        public void GivesTheRatesValidOnADateFromTheXmlFileLowestFirst()
        {
            string config = WriteConfiguration(
                "<VatCharge Charge=\"21\" ValidFrom=\"2013-01-01T00:00:00\" ValidTo=\"2100-01-01T00:00:00\" />" +
                "<VatCharge Charge=\"15\" ValidFrom=\"2013-01-01T00:00:00\" ValidTo=\"2015-01-01T00:00:00\" />" +
                "<VatCharge Charge=\"10\" ValidFrom=\"2015-01-01T00:00:00\" ValidTo=\"2100-01-01T00:00:00\" />");

            // On 2014-12-31 both 21 (2013–2100) and 15 (2013–2015) apply and 10 has not started
            // yet; 15 comes first even though 21 is listed first in the file.
            Assert.Equal(new decimal[] { 15, 21 }, ChargesOn(config, new DateTime(2014, 12, 31)));
            // ValidTo itself is no longer in the interval
            Assert.Equal(new decimal[] { 10, 21 }, ChargesOn(config, new DateTime(2015, 1, 1)));
            // 2012-06-01 is before every ValidFrom, so nothing applies.
            Assert.Empty(ChargesOn(config, new DateTime(2012, 6, 1)));
        }

        [Fact]
        public void RatesSharingOneIntervalAreGivenTogetherOrNotAtAll()
        {
            string config = WriteConfiguration(
                "<VatCharge Charge=\"21\" ValidFrom=\"2013-01-01T00:00:00\" ValidTo=\"2100-01-01T00:00:00\" />" +
                "<VatCharge Charge=\"10\" ValidFrom=\"2013-01-01T00:00:00\" ValidTo=\"2100-01-01T00:00:00\" />");

            Assert.Equal(new decimal[] { 10, 21 }, ChargesOn(config, new DateTime(2020, 1, 1)));
            // 2100-01-01 is the shared ValidTo, which is excluded, so neither rate applies.
            Assert.Empty(ChargesOn(config, new DateTime(2100, 1, 1)));
        }
    }
}
