/*
 * Serializable data-contract context for WinForms applications that stores only its context type
 * and adds no rows to the UI, returning an empty array.
 */
using cz.GarviZo.Error.Core.DataBags;
using cz.GarviZo.Error.Core.Interfaces;
using System;
using System.Runtime.Serialization;

namespace cz.GarviZo.Error.Core.Contexts
{
    [Serializable]
    [DataContract]
    public class WinFormsContext : IDataContext
    {
        [DataMember]
        public Enums.eContextType ContextType { get; set; }

        public ErrorContextBagUI[] GetDataContextUI()
        {
            return new ErrorContextBagUI[0];
        }
    }
}
