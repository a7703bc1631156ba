/*
 * Request-level detail attached to an error: cluster client app, request ID, IP and captured
 * environment context.
 */
using cz.GarviZo.Error.Core.Contexts;
using System;
using System.Runtime.Serialization;

namespace cz.GarviZo.Error.Core.DataBags {
   [SerializableAttribute]
   [Newtonsoft.Json.JsonObject]
   [DataContract]
   public class Detail {
      [DataMember]
      public int IDClusterClientApp { get; set; }
      [DataMember]
      public Guid RequestID { get; set; }
      [DataMember]
      public uint RequestIP { get; set; }
      /// <summary>
      /// Json.NET's Auto type handling writes the concrete type name, so this interface-typed
      /// context can be deserialized back.
      /// </summary>
      [DataMember]
      [Newtonsoft.Json.JsonProperty(TypeNameHandling = Newtonsoft.Json.TypeNameHandling.Auto)]
      public IDataContext Context { get; set; }
   }
}
