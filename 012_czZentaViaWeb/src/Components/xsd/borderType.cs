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
    public enum borderType {
        
        /// <remarks/>
        none,
        
        /// <remarks/>
        solid,
        
        /// <remarks/>
        dashed,
        
        /// <remarks/>
        dotted,
        
        /// <remarks/>
        @double,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("dot-dash")]
        dotdash,
        
        /// <remarks/>
        groove,
        
        /// <remarks/>
        ridge,
        
        /// <remarks/>
        inset,
        
        /// <remarks/>
        outset,
        
        /// <remarks/>
        wave,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("dot-dot-dash")]
        dotdotdash,
    }
}
