// Stand-in for the Salto lock system's encoder server, for running and testing module 006 without
// the lock system. It takes the frames Salto.cs builds: a card (15 fields: operation code with the
// number of cards, coder, unit "E", room, three empty, zones, empty, valid from and to as
// HHmmddMMyy, empty, custom data twice, track 3 room code) or a mobile key (10 fields: CNM or CCM,
// phone number, room, five empty, valid from and to), with LRC or the 0x0D that stands for "no LRC".
// It prints what it coded and answers ACK and a reply frame. Start: mono SaltoEncoder.exe [port]
// (else Port of Salto.config in the working folder).
using System;
using System.IO;
using System.Threading;

namespace EncoderStandIn
{
    public class SaltoEncoder : EncoderServer
    {
        private const byte LRC_SKIP = 0x0D;

        public SaltoEncoder(TextWriter output) : base(output)
        {
        }

        protected override bool CheckLrc(byte[] frame)
        {
            return frame[frame.Length - 1] == LRC_SKIP || base.CheckLrc(frame);
        }

        protected override string Code(string[] fields)
        {
            bool mobile = fields[0] == "CNM" || fields[0] == "CCM";
            string operation = mobile || fields[0].Length <= 2 ? fields[0] : fields[0].Substring(0, 2);
            int count = 1;
            if (fields.Length != (mobile ? 10 : 15) || fields[1].Length == 0)
                return Refuse("ES", fields);
            if (!mobile && ((operation != "CN" && operation != "CC") || !int.TryParse(fields[0].Substring(2), out count) || count < 1))
                return Refuse("ES", fields);

            string room = mobile ? fields[2] : fields[3];
            int dates = mobile ? 8 : 9;
            string error = CheckStay(operation.StartsWith("CC"), room, fields[dates], fields[dates + 1], "HHmmddMMyy", out DateTime from, out DateTime to);
            if (error != null)
                return Refuse(error, fields);

            if (mobile)
                Print("Salto {0}: mobile key, room {1}, phone {2}, from {3:dd.MM.yyyy HH:mm} to {4:dd.MM.yyyy HH:mm}",
                    operation, room, fields[1], from, to);
            else
                Print("Salto {0}: {1} card(s), room {2}, coder {3}, from {4:dd.MM.yyyy HH:mm} to {5:dd.MM.yyyy HH:mm}, zones '{6}', custom data '{7}', track 3 '{8}'",
                    operation, count, room, fields[1], from, to, fields[7], fields[12], fields[14]);
            return fields[0];
        }

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : ConfiguredPort("Salto.config");
            new SaltoEncoder(Console.Out).Start(port);
            Console.WriteLine("Salto encoder stand-in listening on 127.0.0.1:{0}", port);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
