/*
 * Lets a page expose its IContextLayout through a read-only Layout property.
 */
namespace cz.ZentaVia.Web.Controls
{
    public interface IContextPage
    {
        IContextLayout Layout { get;}
    }
}
