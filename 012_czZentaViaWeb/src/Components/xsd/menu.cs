namespace cz.ZentaVia.Web.Components.xsd {
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="cz.test.test")]
    public partial class menu {
        
        private object[] itemsField;
        
        private string styleField;
        private string datakeyField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("item", typeof(item))]
        [System.Xml.Serialization.XmlElementAttribute("separator", typeof(separator))]
        public object[] Items {
            get {
                return this.itemsField;
            }
            set {
                this.itemsField = value;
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
        public string datakey {
            get {
                return this.datakeyField;
            }
            set {
                this.datakeyField = value;
            }
        }

        /// <summary>
        /// Stav menu, pro pouziti s menu stylem
        /// </summary>
        public eItemState State { get; set; }

        private void ValidateNewItem(item it) {
            if (string.IsNullOrEmpty(it.text))
                throw new System.ArgumentException("Invalid text", "text");

            if (string.IsNullOrEmpty(it.href))
                throw new System.ArgumentException("Invalid href", "href");

            if (string.IsNullOrEmpty(it.target))
                throw new System.ArgumentException("Invalid target", "target");

            if (string.IsNullOrEmpty(it.style))
                throw new System.ArgumentException("Invalid style", "style");
        }

        private void ResizeItemsInternal(int increment) {
            if (this.itemsField == null || itemsField.Length == 0)
                this.itemsField = new object[increment];
            else
                System.Array.Resize<object>(ref this.itemsField, Items.Length + increment);
        }

        /// <remarks/>
        public menu() {
        }

        /// <remarks/>
        public menu(string styleName) {
            this.style = styleName;
        }

        /// <remarks/>
        public void AppendNewItem(item it) {
            ValidateNewItem(it);
            ResizeItemsInternal(1);
            Items[Items.Length - 1] = it;
        }

        /// <remarks/>
        public void InsertNewItem(int position, item it) {
            ValidateNewItem(it);
            ResizeItemsInternal(1);
            if (position < 0)
                position = 0;
            else if (position >= Items.Length) {
                Items[Items.Length - 1] = it;
                return;
            }
            for (int i = Items.Length - 1; i > position; i--)
                Items[i] = Items[i - 1];
            Items[position] = it;
        }
    }
}
