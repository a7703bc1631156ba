/*
 * Serializable pair of strings used for every captured context entry.
 */
using System;
using System.Runtime.Serialization;

namespace cz.GarviZo.Error.Core.DataBags {
   [SerializableAttribute]
   [DataContract]
   public class StringKeyValueBag {
      [DataMember]
      public string Key { get; set; }
      [DataMember]
      public string Value { get; set; }

      public StringKeyValueBag() { }
      public StringKeyValueBag(string key, string value) {
         Key = key;
         Value = value;
      }
   }
}
