using System;
using System.Web.UI;

namespace cz.ZentaVia.Web
{
  /// <summary>
  /// Provides possibility to store an object in session with token packed inside viewstate. Use on client component like user control or Web Server Control extensions
  /// </summary>
  public class SessionTokenizerHost
  {
    private IViewStateContainer _host = null;

    /// <summary>
    /// Pairs a session entry with the token kept in the host's ViewState, so stale or foreign
    /// session data is rejected.
    /// </summary>
    public SessionTokenizerHost(IViewStateContainer host)
    {
      if (host == null)
      {
        throw new ArgumentNullException("host");
      }

      _host = host;
    }

    public void Add(object data, string key)
    {
      long token = SessionTokenizer.Add(data, key);

      // ViewState keys are wrapped in "__{%...%}" so they do not clash with the control's own
      // entries.
      _host.ViewState["__{%" + key + "%}"] = token;
    }

    public TokenizedData Get(string key)
    {
      SessionToken token = SessionTokenizer.Get(key);

      long tokenVS = (long)(_host.ViewState["__{%" + key + "%}"] ?? (long)0);

      // Zero means no token was saved. Data is valid only when the session token and the ViewState
      // token match, for example after another page has replaced the key.
      if (tokenVS == 0 || token == null || token.Token != tokenVS)
      {
        return new TokenizedData(null, false);
      }
      else
      {
        return new TokenizedData(token.Data, true);
      }
    }

    /// <summary>
    /// The ViewState token is left in place; later Get calls return invalid because the session
    /// entry is gone.
    /// </summary>
    public void Remove(string key)
    {
      SessionTokenizer.Remove(key);
    }
  }

  public class TokenizedData
  {
    private object _data;
    public object Data { get { return _data; } }

    private bool _valid;
    public bool Valid { get { return _valid; } }

    public TokenizedData(object data, bool valid)
    {
      _data = data;
      _valid = valid;
    }
  }
}
