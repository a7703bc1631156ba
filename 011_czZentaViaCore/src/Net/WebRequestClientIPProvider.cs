using System.Web;

namespace cz.ZentaVia.Core.Net
{
    /// <summary>
    /// Gives the IPv4 address of the client of a web request as a number; 0 for an IPv6 client.
    /// </summary>
    public static class WebRequestClientIPProvider
    {
        public static uint GetIPUInt32(HttpContext context)
        {
            string address = context.Request.UserHostAddress;
            if (address != null && address.Contains(":") && address != "::1")
                return 0;

            return IPv4Converter.FromString(address);
        }
    }
}
