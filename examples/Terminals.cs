using System;
using System.Globalization;
using cz.GarviZo.Payments;
using cz.GarviZo.Payments.Terminals.DataBag;

namespace Examples
{
    /// <summary>
    /// 014: pays an amount on the virtual terminal. Usage: Terminals &lt;amount&gt;
    /// </summary>
    public static class Terminals
    {
        public static void Run(string[] args)
        {
            var response = new VirtualRRNTerminal().Payment(new PaymentRequest { Amount = decimal.Parse(args[0], CultureInfo.InvariantCulture) });
            Console.WriteLine("success: {0}, error: {1}", response.IsSuccess, response.Error?.Error);
        }
    }
}
