/*
 * Lets an object supply its own descriptive string and say whether trimming is allowed.
 */
namespace cz.ZentaVia.Web.Modules
{
  public interface IErrorModuleValueDescriptor
  {
    string getValueDescriptor();
    bool TrimAllowed { get; }
  }
}
