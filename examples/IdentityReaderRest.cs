using System;
using System.IO;
using cz.GarviZo.Interfaces.IdentityReaderRest.Models;
using Newtonsoft.Json;

namespace Examples
{
    /// <summary>
    /// Reads a scanner's JSON answer: IdentityReaderRest &lt;file.json&gt; [date format] prints the
    /// document type and the processed fields; dates are shown in the given format (default dd.MM.yyyy).
    /// </summary>
    public static class IdentityReaderRest
    {
        public static void Run(string[] args)
        {
            var answer = JsonConvert.DeserializeObject<GranusFullResponseModel>(File.ReadAllText(args[0]));
            var data = answer.Response.DocumentData.PostProcessData;
            data.DateFormat = args.Length > 1 ? args[1] : "dd.MM.yyyy";

            Console.WriteLine("Status: " + answer.Status);
            Console.WriteLine("DocType: " + answer.DocType + " (" + (int)answer.DocType + ")");
            foreach (var property in typeof(PostProcessData).GetProperties())
            {
                var value = property.GetValue(data);
                if (value is AddressSplitted)
                {
                    value = ((AddressSplitted)value).GetStreetWithNumbers();
                }
                Console.WriteLine(property.Name + ": " + (value is string[] ? string.Join(" | ", (string[])value) : value));
            }
        }
    }
}
