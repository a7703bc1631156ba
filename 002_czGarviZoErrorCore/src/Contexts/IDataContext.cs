/*
 * Contract for captured environment data: its context type and the display fragments built from
 * it.
 */
using cz.GarviZo.Error.Core.DataBags;
using cz.GarviZo.Error.Core.Enums;
using System.Runtime.Serialization;

namespace cz.GarviZo.Error.Core.Contexts {
    public interface IDataContext {
        [DataMember]
        eContextType ContextType { get; set; }

        ErrorContextBagUI[] GetDataContextUI();
    }
}
