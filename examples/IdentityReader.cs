using System;
using System.IO;
using cz.ZentaVia.Components.PassportHIDReader;

namespace Examples
{
    /// <summary>
    /// Parses what a passport reader sends: IdentityReader &lt;file&gt; parses the raw text in the
    /// file (lines separated by CR); without a file it waits for the reader, whose stand-in sends the
    /// file named by DESKO_HIDAPI_INPUT.
    /// </summary>
    public static class IdentityReader
    {
        public static void Run(string[] args)
        {
            string rawData;
            if (args.Length > 0)
            {
                rawData = File.ReadAllText(args[0]);
            }
            else
            {
                using (var reader = new IdentityReaderGranus())
                {
                    Console.WriteLine("Reader connected: " + reader.IsConnected);
                    rawData = reader.ReadRawData(30000);
                }
            }

            var subject = IdentityReaderGranus.ParseData(rawData);
            if (subject == null)
            {
                Console.WriteLine("No parser knows this document.");
                return;
            }

            foreach (var property in typeof(SubjectInformations).GetProperties())
            {
                Console.WriteLine(property.Name + ": " + property.GetValue(subject));
            }
        }
    }
}
