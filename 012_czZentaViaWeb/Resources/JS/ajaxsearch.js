/* AjaxSearch client side. The control writes:
     var searchX = new AjaxSearch($tb, $lst, $hyp, 'X', filterID, meta, minTextLength, 'searchUrl',
                                  autoPostBack, resultCount, focusOnReset, onChange);
     instances.AddInstance(searchX, 'X');  function ajaxSearchAutoPostbackX() { postback }
   Typing at least minTextLength characters asks searchUrl (GET q, filter, meta, count) for a JSON array
   of { ID, Name } items (IDNameBag) and lists them; picking one writes X_hidItemID / X_hidItemText, shows
   the name in the link (X_hypResData) instead of the text box and, with autoPostBack, posts back. A click
   on the link clears the choice. */
var instances = {
    items: {},
    AddInstance: function (instance, id) { this.items[id] = instance; },
    GetInstance: function (id) { return this.items[id]; }
};

function AjaxSearch(tb, lst, hyp, id, filterID, meta, minTextLength, url, autoPostBack, resultCount, focusOnReset, onChange) {
    var self = this;
    this.tb = tb;
    this.lst = lst;
    this.hyp = hyp;
    this.id = id;
    this.filterID = filterID;
    this.meta = meta;
    this.minTextLength = minTextLength;
    this.url = url;
    this.autoPostBack = autoPostBack;
    this.resultCount = resultCount;
    this.focusOnReset = focusOnReset;
    this.onChange = typeof onChange === 'function' ? onChange : null;
    this.hidID = $('#' + id + '_hidItemID');
    this.hidText = $('#' + id + '_hidItemText');
    this.notFound = tb.siblings('.empty_panel');
    this.timer = null;
    this.request = null;
    this.lastText = null;

    tb.on('keyup', function (e) {
        if (e.keyCode == 40 && lst.is(':visible')) { lst.focus(); lst.prop('selectedIndex', 0); return; }
        if (e.keyCode == 27) { self.hideResults(); return; }
        if (e.keyCode == 13) return;
        clearTimeout(self.timer);
        self.timer = setTimeout(function () { self.search(); }, 250);
    });
    tb.on('keydown', function (e) {
        // Enter in the box must not submit the form.
        if (e.keyCode == 13) { e.preventDefault(); if (lst.is(':visible') && lst[0].options.length == 1) { lst.prop('selectedIndex', 0); self.choose(); } }
    });
    lst.on('click', function () { if (lst.prop('selectedIndex') >= 0) self.choose(); });
    lst.on('keydown', function (e) {
        if (e.keyCode == 13) { e.preventDefault(); self.choose(); }
        if (e.keyCode == 27) { self.hideResults(); tb.focus(); }
    });
    hyp.on('click', function (e) { e.preventDefault(); self.reset(); });

    var chosen = parseInt(this.hidID.val(), 10);
    if (!isNaN(chosen) && chosen >= 0) this.showChosen(this.hidText.val());
}

AjaxSearch.prototype.search = function () {
    var self = this;
    var text = $.trim(this.tb.val());
    if (text.length < this.minTextLength) { this.lastText = null; this.hideResults(); return; }
    if (text == this.lastText) return;
    this.lastText = text;

    if (this.request) this.request.abort();
    var data = { q: text, filter: this.filterID, count: this.resultCount };
    if (this.meta !== null) data.meta = this.meta;
    this.request = $.ajax({ url: this.url, data: data, dataType: 'json', cache: false })
        .done(function (items) { self.showResults(items || []); })
        .always(function () { self.request = null; });
};

AjaxSearch.prototype.showResults = function (items) {
    var lst = this.lst[0];
    lst.options.length = 0;
    for (var i = 0; i < items.length && i < this.resultCount; i++) {
        var it = items[i];
        var id = it.ID !== undefined ? it.ID : it.id;
        var name = it.Name !== undefined ? it.Name : it.name;
        lst.options.add(new Option(name, id));
    }
    if (lst.options.length == 0) {
        this.lst.hide();
        this.notFound.show();
        return;
    }
    this.notFound.hide();
    this.lst.attr('size', Math.max(2, Math.min(lst.options.length, parseInt(this.lst.attr('size'), 10) || this.resultCount)));
    this.lst.show();
};

AjaxSearch.prototype.hideResults = function () {
    this.lst.hide();
    this.notFound.hide();
};

AjaxSearch.prototype.showChosen = function (text) {
    this.hyp.text(text).show();
    this.tb.hide();
    this.hideResults();
};

AjaxSearch.prototype.choose = function () {
    var opt = this.lst[0].options[this.lst.prop('selectedIndex')];
    if (!opt) return;
    this.hidID.val(opt.value);
    this.hidText.val(opt.text);
    this.showChosen(opt.text);
    this.changed();
};

AjaxSearch.prototype.reset = function () {
    this.hidID.val('-1');
    this.hidText.val('');
    this.hyp.hide();
    this.tb.val('').show();
    this.lastText = null;
    if (this.focusOnReset) this.tb.focus();
    this.changed();
};

AjaxSearch.prototype.changed = function () {
    if (this.onChange) this.onChange(this);
    if (!this.autoPostBack) return;
    var postBack = window['ajaxSearchAutoPostback' + this.id];
    if (typeof postBack === 'function') postBack();
};
