/*
 * Holds an IPv4 network as its masked address and subnet mask, as IPAddressHelper.GetNetwork
 * produces them.
 */
using System.Net;

namespace cz.ZentaVia.Core.Net
{
    public class IPv4Network
    {
        public IPAddress Address { get; set; }
        public IPAddress Mask { get; set; }
    }
}
