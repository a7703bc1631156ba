/*
 * Validates IPv4 text by pattern and computes IPv4 networks with IPAddress objects.
 * GetNetwork(string) splits off an optional prefix length, and GetMaskFormBits turns that length
 * into a dotted mask through ToBigEndian. The two-argument GetNetwork then masks the address, and
 * MatchNetwork reuses that masking to test whether an address belongs to a network built earlier.
 * Addresses are combined through the long IPAddress.Address value, so the arithmetic covers IPv4
 * only.
 */
using System;
using System.Text.RegularExpressions;
using System.Net;
using System.Linq;

namespace cz.ZentaVia.Core.Net
{
    public static class IPAddressHelper
    {
        private static Regex ipRegex = new Regex(@"^([1-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-5])(\.([0-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-5])){3}$", RegexOptions.Singleline);
        private static Regex ipOrSubnetRegex = new Regex(@"^([1-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-5])(\.([0-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-5])){3}(/([1-9]|[12][0-9]|3[012]))?$", RegexOptions.Singleline);
        public static bool IsValidAddress(string ip)
        {
            if (string.IsNullOrWhiteSpace(ip))
                return false;
            return ipOrSubnetRegex.IsMatch(ip);
        }
        public static bool IsValidIPv4(string ip)
        {
            if (string.IsNullOrWhiteSpace(ip))
                return false;
            return ipRegex.IsMatch(ip);
        }

        public static IPAddress GetNetwork(IPAddress ip, IPAddress mask)
        {
            return new IPAddress(ip.Address & mask.Address);
        }

        public static IPv4Network GetNetwork(string ipWithSubnet)
        {
            // A colon marks IPv6 text, which this parsing cannot handle.
            if (ipWithSubnet.Contains(':'))
                throw new ArgumentException("Unable to parse IPv6 address");

            int subnet;

            int s = ipWithSubnet.IndexOfAny(new[] { '/', '\\' });
            if (s <= 0 || s + 1 >= ipWithSubnet.Length)
                subnet = 32;
            else
            {
                if (!int.TryParse(ipWithSubnet.Substring(s + 1), out subnet) || subnet < 0 || subnet > 32)
                    subnet = 32;

                ipWithSubnet = ipWithSubnet.Substring(0, s);
            }

            var ip = IPAddress.Parse(ipWithSubnet);
            if (subnet >= 32)
                return new IPv4Network { Address = ip, Mask = IPAddress.Parse("255.255.255.255") };

            if (subnet <= 0)
                return new IPv4Network { Address = IPAddress.Any, Mask = IPAddress.Any };

            var mask = GetMaskFormBits((ushort)subnet);

            return new IPv4Network
            {
                Address = GetNetwork(ip, mask),
                Mask = mask
            };
        }

        public static IPAddress GetMaskFormBits(ushort subnet)
        {
            if (subnet <= 0)
                return IPAddress.Any;
            if (subnet > 32)
                return IPAddress.Parse("255.255.255.255");
            if (subnet < 0 || subnet > 32)
                throw new ArgumentException("Subnet out of range", "subnet");

            // Sets the top subnet bits counting down from bit 31, so 24 gives 0xFFFFFF00.
            long uintMask = 0;
            for (int i = 0; i < subnet; i++)
                uintMask |= 0x01L << (31 - i);
            // IPAddress(long) reads the lowest byte of the value as the first octet, so the mask
            // is byte-swapped first: 0xFFFFFF00 becomes 0x00FFFFFF, which prints as 255.255.255.0.
            return new IPAddress(ToBigEndian(uintMask));
        }

        /// <summary>
        /// Reverses the four low bytes, e.g. 0x11223344 becomes 0x44332211; anything above bit 31
        /// is dropped.
        /// </summary>
        private static long ToBigEndian(long value)
        {
            long t0, t1, t2, t3;
            t0 = (value & 0x000000FF) << 24;
            t1 = (value & 0x0000FF00) << 8;
            t2 = (value & 0x00FF0000) >> 8;
            t3 = (value & 0xFF000000) >> 24;
            return (t0 | t1 | t2 | t3);
        }


        public static bool MatchNetwork(IPv4Network network, IPAddress address)
        {
            return GetNetwork(address, network.Mask).Equals(network.Address);
        }
    }
}
