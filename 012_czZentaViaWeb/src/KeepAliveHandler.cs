/*
 * Empty handler that requires session state, so each request to it loads the caller's session and
 * returns no content.
 */
using System.Web;
using System.Web.SessionState;

namespace cz.ZentaVia.Web
{
  public class KeepAliveHandler : IHttpHandler, IRequiresSessionState
  {
    #region IHttpHandler Members

    public void ProcessRequest(HttpContext cntx)
    {

    }

    public bool IsReusable
    {
      get { return false; }
    }

    #endregion
  }
}
