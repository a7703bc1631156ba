namespace cz.ZentaVia.Web.Components.xsd {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="cz.test.test")]
    public partial class itemStyle {
        
        private image iconField;
        
        private image arrowField;
        
        private background bgnormalField;
        
        private background bghoverField;
        
        private border borderNormalField;
        
        private border borderHoverField;
        
        private font fontNormalField;
        
        private font fontHoverField;
        
        private string styleNameField;
        
        private int widthField;
        
        private int heightField;
        
        /// <remarks/>
        public image icon {
            get {
                return this.iconField;
            }
            set {
                this.iconField = value;
            }
        }
        
        /// <remarks/>
        public image arrow {
            get {
                return this.arrowField;
            }
            set {
                this.arrowField = value;
            }
        }
        
        /// <remarks/>
        public background bgnormal {
            get {
                return this.bgnormalField;
            }
            set {
                this.bgnormalField = value;
            }
        }
        
        /// <remarks/>
        public background bghover {
            get {
                return this.bghoverField;
            }
            set {
                this.bghoverField = value;
            }
        }
        
        /// <remarks/>
        public border borderNormal {
            get {
                return this.borderNormalField;
            }
            set {
                this.borderNormalField = value;
            }
        }
        
        /// <remarks/>
        public border borderHover {
            get {
                return this.borderHoverField;
            }
            set {
                this.borderHoverField = value;
            }
        }
        
        /// <remarks/>
        public font fontNormal {
            get {
                return this.fontNormalField;
            }
            set {
                this.fontNormalField = value;
            }
        }
        
        /// <remarks/>
        public font fontHover {
            get {
                return this.fontHoverField;
            }
            set {
                this.fontHoverField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string styleName {
            get {
                return this.styleNameField;
            }
            set {
                this.styleNameField = value;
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
        public int height {
            get {
                return this.heightField;
            }
            set {
                this.heightField = value;
            }
        }
    }
}
