namespace cz.ZentaVia.Web.Components.xsd {
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// Root of a menu definition: the item and separator styles and the top menu
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="cz.test.test")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="cz.test.test", IsNullable=false)]
    public partial class menudef {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("itemStyle")]
        public itemStyle[] itemStyles { get; set; }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("separatorStyle")]
        public separatorStyle[] separatorStyles { get; set; }
        
        /// <remarks/>
        public menu menu { get; set; }
    }
}
