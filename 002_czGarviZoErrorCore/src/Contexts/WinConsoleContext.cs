/*
 * Serializable context for console applications that carries the app domain name and a user id,
 * which GetDataContextUI turns into one WinConsole fragment with two labelled rows.
 */
using System;
using cz.GarviZo.Error.Core.DataBags;
using cz.GarviZo.Error.Core.Interfaces;

namespace cz.GarviZo.Error.Core.Contexts
{
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    public class WinConsoleContext : IDataContext
    {
        [System.Runtime.Serialization.DataMember]
        public string AppDomain { get; set; }
        [System.Runtime.Serialization.DataMember]
        public int UserID { get; set; }
        [System.Runtime.Serialization.DataMember]
        public Enums.eContextType ContextType { get; set; }

        public WinConsoleContext() { }

        /// <summary>
        /// UserID is rendered with ToString, so 42 shows as "42"; a null AppDomain is passed
        /// through as a null value.
        /// </summary>
        public ErrorContextBagUI[] GetDataContextUI()
        {
            return new ErrorContextBagUI[] { 
            new ErrorContextBagUI(eErrorContextFragment.WinConsole, new[]{
                new StringKeyValueBag(){
                    Key = "App domain",
                    Value =  AppDomain
                },
                 new StringKeyValueBag(){
                    Key = "User ID",
                    Value =  UserID.ToString(),
                }
            })
            };
        }
    }
}
