/*
 * Checks IPv4 validation, CIDR parsing into address and mask, subnet matching, and conversion
 * between dotted strings and 32-bit numbers, including the edge cases.
 */
using System.Net;
using cz.ZentaVia.Core.Net;
using Xunit;

namespace Backend.Tests.Core011
{
    public class IPv4Tests
    {
        [Fact]
        public void ValidatesMatchesSubnetAndConvertsToNumber()
        {
            Assert.True(IPAddressHelper.IsValidIPv4("192.168.1.20"));
            Assert.False(IPAddressHelper.IsValidIPv4("192.168.1.256"));
            Assert.True(IPAddressHelper.IsValidAddress("10.0.0.0/8"));

            var network = IPAddressHelper.GetNetwork("192.168.1.77/24");
            Assert.Equal(IPAddress.Parse("192.168.1.0"), network.Address);
            Assert.Equal(IPAddress.Parse("255.255.255.0"), network.Mask);
            Assert.True(IPAddressHelper.MatchNetwork(network, IPAddress.Parse("192.168.1.200")));
            Assert.False(IPAddressHelper.MatchNetwork(network, IPAddress.Parse("192.168.2.1")));

            uint ip = IPv4Converter.FromString("192.168.1.20");
            // The octets 192, 168, 1, 20 are 0xC0, 0xA8, 0x01, 0x14, with the first octet in the
            // high byte.
            Assert.Equal(0xC0A80114u, ip);
            Assert.Equal("192.168.1.20", IPv4Converter.ToString(ip));
            // The overloads that take true must round-trip as well.
            Assert.Equal("192.168.1.20", IPv4Converter.ToString(IPv4Converter.FromString("192.168.1.20", true), true));
        }

        [Fact]
        public void SubnetBitsOutsideRangeAndLoopbackNames()
        {
            // Without a prefix the mask covers all 32 bits.
            Assert.Equal(IPAddress.Parse("255.255.255.255"), IPAddressHelper.GetNetwork("10.1.2.3").Mask);
            // A prefix above 32 also gives the full mask instead of failing.
            Assert.Equal(IPAddress.Parse("255.255.255.255"), IPAddressHelper.GetNetwork("10.1.2.3/40").Mask);
            // /0 clears every bit of the address.
            Assert.Equal(IPAddress.Any, IPAddressHelper.GetNetwork("10.1.2.3/0").Address);
            Assert.Equal(0x7F000001u, IPv4Converter.FromString("::1"));
            // Only three octets is rejected with ArgumentException.
            Assert.Throws<System.ArgumentException>(() => IPv4Converter.FromString("10.1.2"));
        }
    }
}
