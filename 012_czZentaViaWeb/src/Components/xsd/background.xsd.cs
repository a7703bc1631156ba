namespace cz.ZentaVia.Web.Components.xsd {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="cz.test.test")]
    public partial class background {
        
        private title titleField;
        
        private bool titleFieldSpecified;
        
        private string colorField;
        
        private string imgUrlField;
        
        private bool transparentField;
        
        public background() {
            this.transparentField = false;
        }
        
        /// <remarks/>
        public title title {
            get {
                return this.titleField;
            }
            set {
                this.titleField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool titleSpecified {
            get {
                return this.titleFieldSpecified;
            }
            set {
                this.titleFieldSpecified = value;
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
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string imgUrl {
            get {
                return this.imgUrlField;
            }
            set {
                this.imgUrlField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool transparent {
            get {
                return this.transparentField;
            }
            set {
                this.transparentField = value;
            }
        }
    }
}
