namespace cz.ZentaVia.Web.AspNet
{
    /// <summary>
    /// Session tokenization of the pages (ParentPageBase, ContextPage): keeps the data in the session
    /// through <see cref="SessionTokenizer"/>.
    /// </summary>
    public class SessionTokenizationProvider : ISessionTokenizationProvider
    {
        public SessionToken GetTokenizedData(string key)
        {
            return SessionTokenizer.Get(key);
        }

        public void RemoveTokenizedData(string key)
        {
            SessionTokenizer.Remove(key);
        }

        public long AddTokenizedData(object data, string key)
        {
            return SessionTokenizer.Add(data, key);
        }
    }
}
