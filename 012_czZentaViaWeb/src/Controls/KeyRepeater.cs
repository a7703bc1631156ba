using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Drawing;
using System.Collections;

namespace cz.ZentaVia.Web.Controls {
    /// <summary>
    /// Repeater s moznosti nabindovani nejakeho klice (nejcasteji ID). Vyuziti napr. v aplikaci na stahovani souboru z DB a zobrazovani jejich ID-ka.<br />
    /// Neni podporovano za behu data-bindovane UI jako je CheckBoxList - data key v ViewState bude zaplnena na prvnim databindu.
    /// </summary>
    [Designer("System.Web.UI.Design.WebControls.RepeaterDesigner, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    [ToolboxData("<{0}:KeyRepeater runat=\"server\"></{0}:KeyRepeater>")]
    [ToolboxBitmap(typeof(KeyRepeater), "Images.keyrepeater.gif")]
    public class KeyRepeater : Repeater {

        private string _dataKeyField;
        private ArrayList _dataKeys;
        private bool _collectKeys;

        public string DataKeyField {
            get { return _dataKeyField; }
            set { _dataKeyField = value; }
        }

        public ArrayList DataKeys {
            get {
                if (_dataKeys == null)
                    _dataKeys = new ArrayList();
                return _dataKeys;
            }
        }

        #region SaveLoad ViewState jen pri prvni prace s databindem

        /// <summary>
        /// Keys are read from DataKeyField while each item is bound. Binding without a data source or key
        /// field empties the saved keys.
        /// </summary>
        public override void DataBind() {
            _collectKeys = DataSource != null && !string.IsNullOrEmpty(_dataKeyField);
            if (_collectKeys) {
                _dataKeys = new ArrayList();
            }
            else if (_dataKeys != null) {
                _dataKeys.Clear();
            }

            try {
                base.DataBind();
            }
            finally {
                _collectKeys = false;
            }
        }

        protected override void OnItemDataBound(RepeaterItemEventArgs e) {
            if (_collectKeys && (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem))
                _dataKeys.Add(DataBinder.GetPropertyValue(e.Item.DataItem, _dataKeyField));
            base.OnItemDataBound(e);
        }

        /// <summary>
        /// When the base state is null, the bare ArrayList is saved on its own; LoadViewState tells
        /// the two layouts apart by checking for a Pair.
        /// </summary>
        protected override object SaveViewState() {
            object repeaterState = base.SaveViewState();
            if (repeaterState == null)
                return _dataKeys;

            return new Pair(_dataKeys, repeaterState);
        }

        protected override void LoadViewState(object savedState) {
            Pair p = savedState as Pair;
            if (p != null) {
                _dataKeys = (ArrayList)p.First;
                base.LoadViewState(p.Second);
            }
            else {
                _dataKeys = (ArrayList)savedState;
                base.LoadViewState(null);
            }
        }

        #endregion
    }
}
