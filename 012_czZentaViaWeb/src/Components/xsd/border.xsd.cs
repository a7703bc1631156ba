namespace cz.ZentaVia.Web.Components.xsd {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="cz.test.test")]
    public partial class border {
        
        private borderType borderTypeField;
        
        private bool borderTypeFieldSpecified;
        
        private int widthField;
        
        private string colorField;

        /// <remarks/>
        public borderType borderType {
            get {
                return this.borderTypeField;
            }
            set {
                this.borderTypeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool borderTypeSpecified {
            get {
                return this.borderTypeFieldSpecified;
            }
            set {
                this.borderTypeFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int width {
            get {
                return this.widthField;
            }
            set {
                this.widthField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string color {
            get {
                return this.colorField;
            }
            set {
                this.colorField = value;
            }
        }
    }
}
