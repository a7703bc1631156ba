using System;
using System.Xml.Serialization;
using System.Xml.Schema;

#pragma warning disable 1591

namespace cz.ZentaVia.Web.Components.xsd
{
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="cz.test.test")]
    public enum display {
        
        /// <remarks/>
        horizontal,
        
        /// <remarks/>
        vertical,
    }
}
