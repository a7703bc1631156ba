using System.Web;

namespace cz.ZentaVia.Core.Net
{
    /// <summary>
    /// Gives the IPv4 address of the client of a web request.
    /// </summary>
    public static class WebRequestClientIPProvider
    {
        public static uint GetIPUInt32(HttpContext context)
        {
            return IPv4Converter.FromString(context.Request.UserHostAddress);
        }
    }
}
