namespace cz.ZentaVia.Web.AspNet
{
    /// <summary>
    /// Marks a page that keeps its viewstate on the server in <see cref="eServerSideViewStateMode.OptIn"/> mode
    /// </summary>
    public interface ISessionViewStateEnabled
    {
    }

    /// <summary>
    /// Marks a page that keeps its viewstate in the page in <see cref="eServerSideViewStateMode.OptOut"/> mode
    /// </summary>
    public interface ISessionViewStateDisabled
    {
    }

    /// <summary>
    /// Marks a page whose server side viewstate is stored as persistent
    /// </summary>
    public interface ISessionViewStateCache
    {
    }
}
