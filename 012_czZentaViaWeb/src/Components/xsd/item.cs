namespace cz.ZentaVia.Web.Components.xsd {
    using System.Xml.Serialization;


    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="cz.test.test")]
    public partial class item {
        
        private menu[] menuField;

        private string textField;
        
        private string styleField;
        
        private string hrefField;
        
        private string targetField;

        private string iconUrlNormalField;
        
        private string iconUrlHoverField;

        private string lngkeyField;

        private string datakeyField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("menu")]
        public menu[] menu {
            get {
                return this.menuField;
            }
            set {
                this.menuField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string text {
            get {
                return this.textField;
            }
            set {
                this.textField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string style {
            get {
                return this.styleField;
            }
            set {
                this.styleField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string href {
            get {
                return this.hrefField;
            }
            set {
                this.hrefField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string target {
            get {
                return this.targetField;
            }
            set {
                this.targetField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string iconUrlNormal {
            get {
                return this.iconUrlNormalField;
            }
            set {
                this.iconUrlNormalField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string iconUrlHover {
            get {
                return this.iconUrlHoverField;
            }
            set {
                this.iconUrlHoverField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string lngkey {
            get {
                return this.lngkeyField;
            }
            set {
                this.lngkeyField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string datakey {
            get {
                return this.datakeyField;
            }
            set {
                this.datakeyField = value;
            }
        }

        /// <summary>
        /// Stav itemu, pro pouziti s menu stylem
        /// </summary>
        public eItemState State { get; set; }
        
        /// <remarks/>
        public item() {
        }

        /// <remarks/>
        public item(string text, string href, string target, string styleName) {
            this.text = text;
            this.href = href;
            this.target = target;
            this.style = styleName;
        }

        private void ValidateNewMenu(menu m) {
            if (string.IsNullOrEmpty(m.style))
                throw new System.ArgumentException("Invalid styleName", "style");
        }

        private void ResizeMenusInteral(int increment) {
            if (this.menuField == null || this.menuField.Length == 0)
                this.menuField = new menu[increment];
            else
                System.Array.Resize<menu>(ref this.menuField, this.menuField.Length + increment);
        }

        /// <remarks/>
        public void AppendNewMenu(menu m) {
            ValidateNewMenu(m);
            ResizeMenusInteral(1);
            this.menu[this.menu.Length - 1] = m;
        }

        /// <remarks/>
        public void InsertNewMenu(int position, menu m) {
            ValidateNewMenu(m);
            ResizeMenusInteral(1);
            if (position < 0)
                position = 0;
            else if (position >= this.menu.Length) {
                this.menu[this.menu.Length - 1] = m;
                return;
            }
            for (int i = this.menu.Length - 1; i > position; i--)
                this.menu[i] = this.menu[i - 1];
            this.menu[position] = m;
        }
    }
}
