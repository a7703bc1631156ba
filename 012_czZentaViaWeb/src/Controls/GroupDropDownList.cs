/*
 * A DropDownList that renders runs of its items inside optgroup elements. Each ListItemGroup holds
 * only an index range into Items, with the start inclusive and the end exclusive, so any insertion
 * must shift those ranges, as InsertItem and ListItemGroup.Add do. ListItemGroupCollection.Add
 * ties a group to this control, and items added to a detached group wait until then.
 * RenderContents walks Items and the groups together in collection order. View state keeps group
 * ranges and CSS names next to the base state, which restores the items themselves, and BindGroups
 * builds one group per table or ItemGroup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using cz.ZentaVia.Core;
using cz.ZentaVia.Web;
using cz.ZentaVia.Web.Controls;

/// <summary>
/// Rozsirene DropDownList o moznost prirazovat itemy do skupin (<optgroup></optgroup>)
/// </summary>
namespace cz.ZentaVia.Web.Controls {
    public class GroupDropDownList : DropDownList {

        /// <summary>
        /// Stays null until Groups is read or view state brings groups back; null and empty both
        /// mean plain rendering by the base control.
        /// </summary>
        private ListItemGroupCollection _groups;

        /// <summary>
        /// Skupiny itemu
        /// </summary>
        public ListItemGroupCollection Groups {
            get {
                if (_groups == null)
                    _groups = new ListItemGroupCollection(this);
                return _groups;
            }
        }

        protected override void RenderContents(HtmlTextWriter writer) {
            if (_groups == null || _groups.Count <= 0) {
                base.RenderContents(writer);
                return;
            }

            // Shared across every option, grouped or not, so a second selected item anywhere in
            // the list is caught.
            bool selFlag = false;

            int groupIdx = 0;
            int itemIdx = _groups[groupIdx].ItemStartIndex;
            // Starts at index 0; the pre-increment runs before the first check.
            for (int i = -1; ++i < Items.Count; ) {
                // Items before the current group's start render outside any optgroup.
                if (i < itemIdx) {
                    RenderListItem(Items[i], writer, ref selFlag, null);
                    continue;
                }

                _groups[groupIdx].RenderBeginTag(writer);

                string itemCss = _groups[groupIdx].CssClassItem;
                for (i = itemIdx; i < _groups[groupIdx].ItemEndIndex; i++)
                    RenderListItem(Items[i], writer, ref selFlag, itemCss);

                _groups[groupIdx].RenderEndTag(writer);
                // The inner loop leaves i at ItemEndIndex; stepping back one offsets the outer
                // ++i. Example: 6 items and one group [1,3): item 0 renders plain, items 1 and 2
                // go inside the optgroup, i drops from 3 to 2 and the outer loop resumes at 3.
                i--;


                // After the last group itemIdx becomes Items.Count, so trailing items render
                // ungrouped. Groups are taken in collection order, so they must be ascending and
                // non-overlapping for each item to render once; an empty group at the very end is
                // never reached.
                if (++groupIdx >= _groups.Count)
                    itemIdx = Items.Count;
                else
                    itemIdx = _groups[groupIdx].ItemStartIndex;
            }
        }

        /// <summary>
        /// Shifts group ranges so the new item keeps its neighbours' groups. For a group [2,5):
        /// inserting at 2 moves it to [3,6) and the item stays outside; inserting at 4 gives [2,6)
        /// and the item joins it; inserting at 5 leaves [2,5). Groups starting after the index
        /// shift both ends by one.
        /// </summary>
        public void InsertItem(int index, ListItem it) {
            if (_groups == null || _groups.Count <= 0) {
                Items.Insert(index, it);
                return;
            }

            int newIdx = index;
            for (int i = 0; i < _groups.Count; i++) {
                if (_groups[i].ItemStartIndex > newIdx)
                    _groups[i].ShiftIndicesInternal(1, 1);
                else {
                    if (newIdx == _groups[i].ItemStartIndex)
                        _groups[i].ShiftIndicesInternal(1, 0);

                    if (_groups[i].ItemEndIndex > newIdx)
                        _groups[i].ShiftIndicesInternal(0, 1);
                }
            }

            Items.Insert(newIdx, it);
        }

        /// <summary>
        /// Disabled items are not written, though they still count in group index ranges.
        /// </summary>
        private void RenderListItem(ListItem item, HtmlTextWriter writer, ref bool selFlag, string cssClass) {
            if (!item.Enabled)
                return;

            writer.WriteBeginTag("option");
            if (item.Selected) {
                // A second selected option hands over to the base control's multi-select check.
                if (selFlag)
                    VerifyMultiSelect();
                selFlag = true;
                writer.WriteAttribute("selected", "selected");
            }
            writer.WriteAttribute("value", item.Value, true);
            if (item.Attributes.Count > 0)
                item.Attributes.Render(writer);
            if (! string.IsNullOrEmpty(cssClass))
                writer.WriteAttribute("class", cssClass);

            // Registers each written value so a postback carrying it passes event validation.
            if (Page != null)
                Page.ClientScript.RegisterForEventValidation(UniqueID, item.Value);

            writer.Write('>');
            HttpUtility.HtmlEncode(item.Text, writer);
            writer.WriteEndTag("option");
            writer.WriteLine();
        }


        #region ViewState & Groups nastaveni

        /// <summary>
        /// Moves both ends of every group that follows start in collection order by count; start is
        /// matched by reference, and if it is absent nothing changes.
        /// </summary>
        internal void ShiftGroupsInernal(ListItemGroup start, int count) {
            if (_groups == null)
                return;
            for (int i = 0; i < _groups.Count; i++)
                if (_groups[i] == start)
                    while (++i < _groups.Count)
                        _groups[i].ShiftIndicesInternal(count, count);
        }

        /// <summary>
        /// Group state is null when there are no groups, so LoadViewState sets _groups back to
        /// null.
        /// </summary>
        protected override object SaveViewState() {
            object gvsState = (_groups == null) ? null : _groups.SaveViewState();
            return new Pair(base.SaveViewState(), gvsState);
        }

        /// <summary>
        /// Expects the Pair built by SaveViewState.
        /// </summary>
        protected override void LoadViewState(object savedState) {
            Pair p = (Pair)savedState;

            base.LoadViewState(p.First);

            if (p.Second == null)
                _groups = null;
            else {
                _groups = new ListItemGroupCollection(this);
                _groups.LoadViewState(p.Second);
            }
        }

        #endregion

        #region Napojeni na DB

        /// <summary>
        /// Napojeni na DB, vice table, kazda v jedne skupine
        /// </summary>
        /// <param name="ds"></param>
        /// <param name="groupNames"></param>
        public void BindGroups(DataSet ds, params string[] groupNames) {
            // The caller's AppendDataBoundItems is restored after binding; forcing it to true
            // makes each table's DataBind append after the items already bound.
            bool appendItems = AppendDataBoundItems;
            int itemsCount = Items.Count;

            if (ds == null)
                throw new ArgumentNullException();
            // More names than tables passes this check, but the group loop below indexes ds.Tables
            // for every name.
            if (ds.Tables.Count > groupNames.Length)
                throw new ArgumentException("Dataset contains more tables than defined groupNames");

            AppendDataBoundItems = true;
            for (int i = 0; i < ds.Tables.Count; i++) {
                DataSource = ds.Tables[i];
                DataBind();
            }
            AppendDataBoundItems = appendItems;
            // Existing groups are dropped only when the caller was not appending; the items are
            // kept either way.
            if (!appendItems && _groups != null)
                Groups.Clear();

            // Each table gives one item per row. Example: 2 existing items and tables of 3 and 4
            // rows give groups [2,5) and [5,9).
            for (int i = 0; i < groupNames.Length; i++) {
                int rows = ds.Tables[i].Rows.Count;
                Groups.Add(new ListItemGroup(itemsCount, itemsCount + rows - 1, groupNames[i]));
                itemsCount += rows;
            }
        }

        /// <summary>
        /// Napojeni na DB, data v jedne kolekci(list), jednotlive kolekce tvori skupiny
        /// </summary>
        /// <param name="groups"></param>
        public void BindGroups(IEnumerable<ItemGroup<IDNameBag>> groups) {
            // Clears only the groups; new items are appended after any existing ones.
            Groups.Clear();

            foreach (ItemGroup<IDNameBag> group in groups) {
                int itemsCount = Items.Count;

                foreach (IDNameBag item in group.Items)
                    Items.Add(new ListItem(item.Name, item.ID.ToString()));

                // A group with no items gets start == end, so ItemCount is 0.
                Groups.Add(new ListItemGroup(itemsCount, Items.Count - 1, group.Name));
            }
        }

        public void BindGroups<T>(IEnumerable<ItemGroup<T>> groups, 
            Func<T, string> nameProvider, Func<T, string> valueProvider, 
            Func<string, string> groupNameTranslator = null) {

            Groups.Clear();

            foreach (ItemGroup<T> group in groups) {
                int itemsCount = Items.Count;

                foreach (T item in group.Items)
                    Items.Add(new ListItem(nameProvider(item), valueProvider(item)));

                // A null translator, or one returning null, falls back to the raw group name.
                Groups.Add(new ListItemGroup(itemsCount, Items.Count - 1,
                    groupNameTranslator?.Invoke(group.Name) ?? group.Name));
            }
        }

        #endregion
    }

    /// <summary>
    /// Collection of <see cref="ListItemGroup"/>s
    /// </summary>
    public class ListItemGroupCollection {
        private List<ListItemGroup> _groups = new List<ListItemGroup>();
        private GroupDropDownList _parent;

        public int Count {
            get { return _groups.Count; }
        }

        public ListItemGroup this[int index]
        {
            get { return _groups[index]; }
        }

        public ListItemGroupCollection(GroupDropDownList parent) {
            _parent = parent;
        }

        /// <summary>
        /// Ties the group to this control, which also flushes the group's queued items into Items.
        /// </summary>
        public void Add(ListItemGroup group) {
            group.SetParentInternal(_parent);
            _groups.Add(group);
        }

        /// <summary>
        /// Removed groups keep their parent, so adding the same instance again throws.
        /// </summary>
        public void Clear() {
            _groups.Clear();
        }

        /// <summary>
        /// An empty collection saves as null, like no collection at all.
        /// </summary>
        internal object SaveViewState() {
            if (_groups == null || _groups.Count <= 0)
                return null;

            object[] toSave = new object[_groups.Count];
            for (int i = 0; i < toSave.Length; i++)
                toSave[i] = _groups[i].SaveViewState();

            return toSave;
        }

        internal void LoadViewState(object o) {
            _groups.Clear();
            if (o == null)
                return;

            object[] toLoad = (object[])o;
            // Groups loaded from state are attached to the parent, so Add on them inserts items
            // directly.
            _groups = new List<ListItemGroup>(toLoad.Length);
            for (int i = 0; i < toLoad.Length; i++) {
                ListItemGroup nlig = new ListItemGroup();
                nlig.LoadViewState(toLoad[i]);

                Add(nlig);
            }
        }

    }

    /// <summary>
    /// Skupina ListItemu. Presne rizeni pres indexy => Nemuze se pridat itemy s vice jak jednou skupine.
    /// </summary>
    public class ListItemGroup : IStateManager {
        /// <summary>
        /// -1 marks an unset range until the first item is placed.
        /// </summary>
        private int _start = -1;
        private int _end = -1;
        private GroupDropDownList _parent;
        private string _name;
        private string _groupCssClass;
        private string _itemsCssClass;
        private List<ListItem> _itemsToAdd;

        public string Name {
            get { return _name; }
            set { _name = value; }
        }

        public string CssClass {
            get { return _groupCssClass; }
            set { _groupCssClass = value; }
        }

        public string CssClassItem {
            get { return _itemsCssClass; }
            set { _itemsCssClass = value; }
        }

        public ListItemGroup() { }

        public ListItemGroup(string name) : this() {
            _name = name;
        }

        public ListItemGroup(int itemStart, int itemEnd, string name)
            : this(name) {
            _start = itemStart;
            // Stored exclusive: ListItemGroup(2, 4, name) covers items 2, 3 and 4 as [2,5).
            _end = itemEnd + 1;
        }

        /// <summary>
        /// A group belongs to one control only; items queued by Add before attaching are placed now
        /// in order, then the queue is emptied.
        /// </summary>
        internal void SetParentInternal(GroupDropDownList parent) {
            if (_parent != null)
                throw new ApplicationException("Group is already bound to parent, parent ID: " + _parent.ID);

            _parent = parent;
            if (_itemsToAdd != null && _itemsToAdd.Count > 0) {
                for (int i = 0; i < _itemsToAdd.Count; i++)
                    AddToParentItems(_itemsToAdd[i]);

                _itemsToAdd.Clear();
            }
        }

        /// <summary>
        /// Moves the start and end by separate amounts; InsertItem and ShiftGroupsInernal choose
        /// them.
        /// </summary>
        internal void ShiftIndicesInternal(int start, int end) {
            _start += start;
            _end += end;
        }



        public int ItemStartIndex {
            get { return _start; }
        }
        public int ItemEndIndex {
            get { return _end; }
        }
        public int ItemCount {
            get { return _end - _start; }
        }

        /// <summary>
        /// Without a parent the item is queued and the indices stay unchanged until
        /// SetParentInternal.
        /// </summary>
        public void Add(ListItem item) {
            if (_parent == null) {
                if (_itemsToAdd == null)
                    _itemsToAdd = new List<ListItem>();
                _itemsToAdd.Add(item);
                return;
            }

            AddToParentItems(item);
        }

        private void AddToParentItems(ListItem item) {
            // When items follow the group, the item goes in at the group's end, every group after
            // this one in collection order shifts by one, and the range grows.
            if (_end > 0 && _parent.Items.Count > _end) {
                _parent.Items.Insert(_end, item);
                _parent.ShiftGroupsInernal(this, 1);
                _end++;

                return;
            }

            // Otherwise the item is appended; a group with no start takes the new item's index.
            // Example: with 4 items, a fresh group becomes [4,5).
            _parent.Items.Add(item);
            int nix = _parent.Items.Count;

            if (_start < 0)
                _start = nix - 1;

            _end = nix;
        }

        public void RenderBeginTag(HtmlTextWriter writer) {
            // Attributes must be added before RenderBeginTag so they land on the optgroup;
            // RenderEndTag closes that tag.
            writer.AddAttribute("label", Name);
            if (!string.IsNullOrEmpty(_groupCssClass))
                writer.AddAttribute("class", _groupCssClass);

            writer.RenderBeginTag("optgroup");
        }

        public void RenderEndTag(HtmlTextWriter writer) {
            writer.RenderEndTag();
        }


        #region IStateManager Members

        /// <summary>
        /// Per item, should it record changes to ViewState?. Has always <c>False</c> value.
        /// </summary>
        public bool IsTrackingViewState {
            get {
                return false;
            }
        }

        /// <summary>
        /// Loads previously saved state.
        /// </summary>
        /// <param name="state"></param>
        public void LoadViewState(object state) {
            if (state == null)
                return;
            // Layout matches SaveViewState: name, then [group CSS, item CSS], then [start, end]. A
            // null state keeps the defaults, and neither the parent nor queued items are part of
            // the state.
            Triplet s = (Triplet)state;
            _name = (string)s.First;

            string[] css = (string[])s.Second;
            _groupCssClass = css[0];
            _itemsCssClass = css[1];

            int[] index = (int[])s.Third;
            _start = index[0];
            _end = index[1];
        }

        /// <summary>
        /// Gathers state of current ListItemGroup, to be able to recreate entire group in postback.
        /// </summary>
        /// <returns></returns>
        public object SaveViewState() {
            return new Triplet(_name, new string[] { _groupCssClass, _itemsCssClass }, new int[] { _start, _end });
        }

        ///<summary>
        /// Should be Tracking ViewState?. Has always <c>Empty</c> implementation.
        ///</summary>
        public void TrackViewState() { }

        #endregion
    }
}
