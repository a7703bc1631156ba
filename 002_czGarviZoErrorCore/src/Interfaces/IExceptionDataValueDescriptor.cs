/*
 * Contract for an object that supplies a text description of itself.
 */
namespace cz.GarviZo.Error.Core.Interfaces {
   public interface IExceptionDataValueDescriptor {
      string getValueDescriptor();
   }
}
