// Stand-in for the Onity lock system's encoder server, for running and testing module 005 without
// the lock system. It takes the frames Onity.cs builds (15 fields: operation code with the number of
// cards, coder, unit "E", room, additional room code, two master levels, zones, parameters, valid
// from and to as HHddMMyy, description, track 1 and track 2 room codes, e-mail), prints what it
// coded and answers ACK and a reply frame. Start: mono OnityEncoder.exe [port] (else Port of
// Onity.config in the working folder).
using System;
using System.IO;
using System.Threading;

namespace EncoderStandIn
{
    public class OnityEncoder : EncoderServer
    {
        public OnityEncoder(TextWriter output) : base(output)
        {
        }

        protected override string Code(string[] fields)
        {
            if (fields.Length != 15 || fields[1].Length == 0)
                return Refuse("ES", fields);

            string operation = fields[0].Length > 2 ? fields[0].Substring(0, 2) : string.Empty;
            if ((operation != "CN" && operation != "CC") || !int.TryParse(fields[0].Substring(2), out int count) || count < 1)
                return Refuse("ES", fields);

            string error = CheckStay(operation == "CC", fields[3], fields[9], fields[10], "HHddMMyy", out DateTime from, out DateTime to);
            if (error != null)
                return Refuse(error, fields);

            Print("Onity {0}: {1} card(s), room {2}, coder {3}, from {4:dd.MM.yyyy HH}h to {5:dd.MM.yyyy HH}h, zones '{6}', description '{7}', track 1 '{8}', track 2 '{9}', e-mail '{10}'",
                operation, count, fields[3], fields[1], from, to, fields[7], fields[11], fields[12], fields[13], fields[14]);
            return fields[0];
        }

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : ConfiguredPort("Onity.config");
            new OnityEncoder(Console.Out).Start(port);
            Console.WriteLine("Onity encoder stand-in listening on 127.0.0.1:{0}", port);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
