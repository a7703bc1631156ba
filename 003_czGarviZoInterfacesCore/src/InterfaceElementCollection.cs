/*
 * Holds InterfaceElement entries read from configuration, keyed by each entry's currentInstanceOrd
 * value.
 */
using System.Configuration;
namespace cz.GarviZo.Interfaces.Core
{
  public class InterfaceElementCollection : ConfigurationElementCollection
  {
    protected override ConfigurationElement CreateNewElement()
    {
      return new InterfaceElement();
    }

    protected override object GetElementKey(ConfigurationElement element)
    {
      return ((InterfaceElement) element).currentInstanceOrd;
    }

    public InterfaceElement this[int index]
    {
      get
      {
        // Looks up by position in the collection, not by the currentInstanceOrd key.
        return (InterfaceElement) this.BaseGet(index);
      }
    }
  }
}
