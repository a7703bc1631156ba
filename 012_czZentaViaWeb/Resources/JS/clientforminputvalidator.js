/* ClientFormInputValidator: called on form submit (if(!im_ClientFormInputValidate('message')) return false;).
   Stops the submit when a text field holds markup-like input that the server's request validation refuses
   ('<' followed by a letter, '!', '/' or '?', or '&#'), shows the message and marks the field. */
function im_ClientFormInputValidate(errorMessage) {
    var dangerous = /<[a-zA-Z!\/?]|&#/;
    var form = document.forms[0];
    if (!form) return true;

    for (var i = 0; i < form.elements.length; i++) {
        var el = form.elements[i];
        var type = (el.type || '').toLowerCase();
        if (type != 'text' && type != 'textarea' && type != 'password' && type != 'search' && type != 'email') continue;
        if (!dangerous.test(el.value)) continue;

        window.alert(errorMessage);
        el.className = (el.className ? el.className + ' ' : '') + 'inputinvalid';
        try { el.focus(); } catch (e) { }
        return false;
    }
    return true;
}
