using System;
using System.Globalization;
using cz.belletix.util;
using cz.belletix.util.TaxStructureProviders;

namespace Examples
{
    /// <summary>
    /// 015: splits a price into the named charges of a region and writes it in words.
    /// Usage: Util &lt;region&gt; &lt;charge %&gt; &lt;price&gt; [currency] [language], e.g. Util Africa 28 128 EUR en
    /// </summary>
    public static class Util
    {
        public static void Run(string[] args)
        {
            var region = (eTaxStructureRegions)Enum.Parse(typeof(eTaxStructureRegions), args[0], true);
            var charge = decimal.Parse(args[1], CultureInfo.InvariantCulture);
            var price = decimal.Parse(args[2], CultureInfo.InvariantCulture);
            var currency = args.Length > 3 ? args[3] : "CZK";

            var provider = TaxStructureProviderFactory.getTaxStructureProvider(region);
            foreach (var part in provider?.getTaxSturctureFromPrice(charge, price) ?? new cz.belletix.util.TaxStructureProviders.DataBags.TaxValueBag[0])
                Console.WriteLine("{0,-20} {1,6}% of {2} = {3}", part.Name, part.Charge, cz.belletix.util.Util.ConvertToMoney(part.Base, currency), cz.belletix.util.Util.ConvertToMoney(part.Value, currency));
            Console.WriteLine("in words: " + new CurrencyTranslator(currency, args.Length > 4 ? args[4] : "cs").GenerateText((double)price, 100));
        }
    }
}
