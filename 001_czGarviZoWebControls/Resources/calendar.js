/* Popup date picker of the Calendar control (with calendar-setup.js and one calendar-<language>.js that
   fills the names: Calendar._DN, _SDN, _MN, _SMN, _TT, _FD).
   new Calendar(firstDay, date, onSelected, onClose); cal.showAtElement(el, align); cal.hide();
   Calendar.printDate(date, format) and Calendar.parseDate(text, format) know %d %e %m %Y %y %H %M. */
function Calendar(firstDayOfWeek, date, onSelected, onClose) {
    this.firstDayOfWeek = firstDayOfWeek;
    this.date = date ? new Date(date) : new Date();
    this.onSelected = onSelected || null;
    this.onClose = onClose || null;
    this.getDateStatus = null;
    this.showsOtherMonths = false;
    this.dateFormat = '%d.%m.%Y';
    this.element = null;
    this.dateClicked = false;
    this.params = null;
}

Calendar._DN = ['Sunday', 'Monday', 'Tuesday', 'Wednesday', 'Thursday', 'Friday', 'Saturday', 'Sunday'];
Calendar._SDN = ['Sun', 'Mon', 'Tue', 'Wed', 'Thu', 'Fri', 'Sat', 'Sun'];
Calendar._MN = ['January', 'February', 'March', 'April', 'May', 'June', 'July', 'August', 'September', 'October', 'November', 'December'];
Calendar._SMN = ['Jan', 'Feb', 'Mar', 'Apr', 'May', 'Jun', 'Jul', 'Aug', 'Sep', 'Oct', 'Nov', 'Dec'];
Calendar._TT = { TODAY: 'Today', PREV_MONTH: 'Previous month', NEXT_MONTH: 'Next month', PREV_YEAR: 'Previous year', NEXT_YEAR: 'Next year', CLOSE: 'Close' };
Calendar._FD = 1;
Calendar._current = null;

Calendar.pad = function (n) { return n < 10 ? '0' + n : '' + n; };

Calendar.printDate = function (date, format) {
    var map = {
        '%d': Calendar.pad(date.getDate()), '%e': '' + date.getDate(),
        '%m': Calendar.pad(date.getMonth() + 1), '%Y': '' + date.getFullYear(),
        '%y': Calendar.pad(date.getFullYear() % 100),
        '%H': Calendar.pad(date.getHours()), '%M': Calendar.pad(date.getMinutes())
    };
    return format.replace(/%[deYymHM]/g, function (t) { return map[t]; });
};

Calendar.parseDate = function (text, format) {
    var today = new Date();
    var parts = (text || '').match(/\d+/g);
    var tokens = format.match(/%[deYymHM]/g) || [];
    if (!parts) return today;
    var y = today.getFullYear(), m = today.getMonth(), d = today.getDate(), hr = 0, mn = 0;
    for (var i = 0; i < tokens.length && i < parts.length; i++) {
        var v = parseInt(parts[i], 10);
        switch (tokens[i]) {
            case '%d': case '%e': d = v; break;
            case '%m': m = v - 1; break;
            case '%Y': y = v; break;
            case '%y': y = v < 50 ? 2000 + v : 1900 + v; break;
            case '%H': hr = v; break;
            case '%M': mn = v; break;
        }
    }
    var date = new Date(y, m, d, hr, mn, 0);
    return isNaN(date.getTime()) ? today : date;
};

Calendar.prototype.setDateFormat = function (format) { this.dateFormat = format; };
Calendar.prototype.setDateStatusHandler = function (f) { this.getDateStatus = f; };
Calendar.prototype.setDate = function (date) { this.date = new Date(date); this.refresh(); };
Calendar.prototype.parseDate = function (text, format) { this.setDate(Calendar.parseDate(text, format || this.dateFormat)); };
Calendar.prototype.print = function (format) { return Calendar.printDate(this.date, format || this.dateFormat); };

Calendar.prototype.create = function () {
    var el = document.createElement('div');
    el.className = 'calendar';
    el.style.position = 'absolute';
    el.style.display = 'none';
    el.style.zIndex = 1000;
    document.body.appendChild(el);
    this.element = el;
    var cal = this;
    el.onmousedown = function (e) { (e || window.event).cancelBubble = true; };
    el.onclick = function (e) {
        var t = (e || window.event).target || (e || window.event).srcElement;
        var nav = t.getAttribute('data-nav');
        if (nav) {
            var d = new Date(cal.date);
            if (nav == 'today') { cal.select(new Date()); return; }
            if (nav == 'close') { cal.hide(); return; }
            var step = parseInt(nav, 10);
            if (Math.abs(step) == 12) d.setFullYear(d.getFullYear() + step / 12);
            else { d.setDate(1); d.setMonth(d.getMonth() + step); d.setDate(Math.min(cal.date.getDate(), 28)); }
            cal.date = d;
            cal.refresh();
            return;
        }
        var day = t.getAttribute('data-date');
        if (day && t.className.indexOf('disabled') < 0) {
            var p = day.split('-');
            var picked = new Date(parseInt(p[0], 10), parseInt(p[1], 10), parseInt(p[2], 10), cal.date.getHours(), cal.date.getMinutes());
            cal.dateClicked = true;
            cal.select(picked);
        }
    };
    this.refresh();
};

Calendar.prototype.select = function (date) {
    this.date = date;
    if (this.onSelected) this.onSelected(this, this.print());
};

Calendar.prototype.refresh = function () {
    if (!this.element) return;
    var d = this.date, y = d.getFullYear(), m = d.getMonth();
    var first = new Date(y, m, 1);
    var offset = (first.getDay() - this.firstDayOfWeek + 7) % 7;
    var start = new Date(y, m, 1 - offset);
    var today = new Date();
    var h = [];
    h.push('<table cellspacing="0" cellpadding="0"><thead><tr class="headrow">');
    h.push('<td class="button" data-nav="-12" title="' + Calendar._TT.PREV_YEAR + '">&laquo;</td>');
    h.push('<td class="button" data-nav="-1" title="' + Calendar._TT.PREV_MONTH + '">&lsaquo;</td>');
    h.push('<td class="title" colspan="3">' + Calendar._MN[m] + ' ' + y + '</td>');
    h.push('<td class="button" data-nav="1" title="' + Calendar._TT.NEXT_MONTH + '">&rsaquo;</td>');
    h.push('<td class="button" data-nav="12" title="' + Calendar._TT.NEXT_YEAR + '">&raquo;</td>');
    h.push('</tr><tr class="daynames">');
    for (var i = 0; i < 7; i++) h.push('<td class="name">' + Calendar._SDN[(i + this.firstDayOfWeek) % 7] + '</td>');
    h.push('</tr></thead><tbody>');
    for (var w = 0; w < 6; w++) {
        h.push('<tr class="daysrow">');
        for (var i = 0; i < 7; i++) {
            var c = new Date(start.getFullYear(), start.getMonth(), start.getDate() + w * 7 + i);
            var other = c.getMonth() != m;
            if (other && !this.showsOtherMonths) { h.push('<td class="emptycell">&nbsp;</td>'); continue; }
            var cls = ['day'];
            if (other) cls.push('othermonth');
            if (c.getDay() == 0 || c.getDay() == 6) cls.push('weekend');
            if (c.toDateString() == today.toDateString()) cls.push('today');
            if (c.toDateString() == d.toDateString()) cls.push('selected');
            if (this.getDateStatus) {
                var st = this.getDateStatus(c, c.getFullYear(), c.getMonth(), c.getDate());
                if (st === true) cls.push('disabled');
                else if (st) cls.push(st);
            }
            h.push('<td class="' + cls.join(' ') + '" data-date="' + c.getFullYear() + '-' + c.getMonth() + '-' + c.getDate() + '">' + c.getDate() + '</td>');
        }
        h.push('</tr>');
    }
    h.push('</tbody><tfoot><tr class="footrow"><td class="button" colspan="5" data-nav="today">' + Calendar._TT.TODAY + '</td>');
    h.push('<td class="button" colspan="2" data-nav="close">' + Calendar._TT.CLOSE + '</td></tr></tfoot></table>');
    this.element.innerHTML = h.join('');
};

Calendar.prototype.showAtElement = function (anchor, align) {
    if (!this.element) this.create();
    if (Calendar._current && Calendar._current != this) Calendar._current.hide();
    Calendar._current = this;
    this.refresh();
    var r = anchor.getBoundingClientRect();
    var sx = window.pageXOffset || document.documentElement.scrollLeft;
    var sy = window.pageYOffset || document.documentElement.scrollTop;
    this.element.style.display = 'block';
    // align: first letter vertical (b below, t above), second horizontal (l left edges, r right edges)
    var top = (align && align.charAt(0) == 'T') || (align && align.charAt(0) == 't') ? r.top + sy - this.element.offsetHeight : r.bottom + sy;
    var left = align && align.charAt(1) == 'r' ? r.right + sx - this.element.offsetWidth : r.left + sx;
    this.element.style.top = top + 'px';
    this.element.style.left = left + 'px';
    var cal = this;
    this._outside = function () { cal.hide(); };
    setTimeout(function () { if (cal._outside) document.addEventListener('mousedown', cal._outside); }, 0);
};

Calendar.prototype.hide = function () {
    if (this._outside) { document.removeEventListener('mousedown', this._outside); this._outside = null; }
    if (this.element) this.element.style.display = 'none';
    if (Calendar._current == this) Calendar._current = null;
    if (this.onClose) this.onClose(this);
};
