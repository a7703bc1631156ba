/*
 * Three session-timeout reactions, with Nothing as the zero default value.
 */
namespace cz.ZentaVia.Web.Controls
{
  public enum eSessionTimeoutEvent
  {
    Nothing,
    RedirectToExpiredUrl,
    ReloadPage,
  }
}
