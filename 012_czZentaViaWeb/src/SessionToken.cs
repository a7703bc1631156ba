/*
 * Immutable pair of stored data and a long token; SessionTokenizerHost treats the data as valid
 * only when this token matches its ViewState copy.
 */
using cz.ZentaVia.Core.Exceptions;
using System.Web;

namespace cz.ZentaVia.Web
{
  public class SessionToken
  {
    private object _data;
    public object Data
    {
      get { return _data; }
    }

    private long _token = 0;
    public long Token
    {
      get { return _token; }
    }

    public SessionToken(object data, long token)
    {
      _data = data;
      _token = token;
    }
  }
}
