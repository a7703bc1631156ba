/* Calendar.setup(params) ties a popup Calendar to a text box, as the Calendar control writes it:
   inputField (id), button (id of the trigger), ifFormat (format of the box), daFormat, align ("bl"),
   showOthers, electric, cache ("true"/"false"), firstDay, disableFunc(date) (true = not selectable),
   onUpdate(cal) after a date is picked. A click on the trigger or the box opens the calendar. */
Calendar.setup = function (params) {
    function flag(v) { return v === true || v === 'true'; }
    var input = typeof params.inputField === 'string' ? document.getElementById(params.inputField) : params.inputField;
    var button = typeof params.button === 'string' ? document.getElementById(params.button) : params.button;
    var format = params.ifFormat || '%d.%m.%Y';
    var firstDay = params.firstDay !== undefined ? params.firstDay : Calendar._FD;
    var cal = null;

    function open() {
        if (!input || input.disabled || input.readOnly) return false;
        if (!cal || !flag(params.cache)) {
            cal = new Calendar(firstDay, null, function (c, text) {
                input.value = Calendar.printDate(c.date, format);
                if (c.dateClicked || !flag(params.electric)) {
                    c.hide();
                    if (typeof input.onchange === 'function') input.onchange();
                    if (params.onUpdate) params.onUpdate(c);
                }
            }, null);
            cal.showsOtherMonths = flag(params.showOthers);
            cal.setDateFormat(format);
            if (params.disableFunc) cal.setDateStatusHandler(params.disableFunc);
        }
        cal.dateClicked = false;
        cal.date = Calendar.parseDate(input.value, format);
        cal.showAtElement(button || input, params.align || 'bl');
        return false;
    }

    if (button) button.onclick = open;
    if (input) input.addEventListener('click', open);
    return cal;
};
