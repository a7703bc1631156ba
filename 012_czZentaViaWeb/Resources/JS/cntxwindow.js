/* Context window, page side (ContextWindow control): CntxWindowShow opens a page made with
   ContextWindowMaster in an iframe of a modal dialog (jquery.simplemodal.js); the page inside calls back
   CntxWindowLoaded, CntxWindowResize, CntxWindowClose and CntxWindowCallback, and triggers
   'cntxwnd_forceclose' on this page's body (Esc, overlay click). _cntxAppRoot and _cntxWindowDebug are
   written by the control. */
var _cntxWindow = null;

function cntxLog(msg) {
    if (typeof _cntxWindowDebug !== 'undefined' && _cntxWindowDebug && window.console) console.log('cntxwindow: ' + msg);
}

function cntxEval(js) {
    if (!js) return;
    cntxLog('callback ' + js);
    (new Function(js))();
}

function CntxWindowShow(url, callback, queryString, callCallbackOnClose) {
    if (url.indexOf('~/') == 0) url = (typeof _cntxAppRoot !== 'undefined' ? _cntxAppRoot : '/') + url.substring(2);
    if (queryString) url += (url.indexOf('?') >= 0 ? '&' : '?') + queryString;
    if (callback) url += (url.indexOf('?') >= 0 ? '&' : '?') + 'callback=' + encodeURIComponent(callback);

    cntxLog('show ' + url);
    _cntxWindow = { callback: callback, callCallbackOnClose: callCallbackOnClose, closed: false };

    var frame = $('<iframe id="cntxwindow-frame" name="cntxwindow-frame" frameborder="0" scrolling="auto"></iframe>')
        .css({ width: '320px', height: '120px' });
    _cntxWindow.frame = frame;
    $.modal(frame, { closeHTML: '<a class="modalCloseImg" title="Close"></a>', onClose: function () { CntxWindowForceClose(true); } });
    frame.attr('src', url);

    $('body').off('cntxwnd_forceclose').on('cntxwnd_forceclose', function () { $.modal.close(); });
}

// Called by the window's page when it is ready; focusId names the control to focus.
function CntxWindowLoaded(focusId) {
    if (!_cntxWindow) return;
    cntxLog('loaded');
    if (focusId) {
        try { _cntxWindow.frame[0].contentWindow.document.getElementById(focusId).focus(); } catch (e) { }
    }
}

// Sizes the window to the page's content (w, h), within the browser window; tooBigCallback is called
// when the content does not fit.
function CntxWindowResize(w, h, tooBigCallback) {
    if (!_cntxWindow) return;
    var maxW = $(window).width() - 40, maxH = $(window).height() - 40;
    var fw = w + 20, fh = h + 20;
    var tooBig = fw > maxW || fh > maxH;
    _cntxWindow.frame.css({ width: Math.min(fw, maxW) + 'px', height: Math.min(fh, maxH) + 'px' });
    $.modal.center();
    if (tooBig && typeof tooBigCallback === 'function') tooBigCallback(w, h);
}

// Closes the window (the user closed it: Esc, close link, overlay): runs the callback when the page asked
// for it (hidden field __cntxWindowRequiresCallback) or CntxWindowShow was told to.
function CntxWindowForceClose(fromDialog) {
    var w = _cntxWindow;
    if (!w || w.closed) return;
    w.closed = true;
    _cntxWindow = null;

    var js = null;
    try {
        var hf = w.frame[0].contentWindow.document.getElementById('__cntxWindowRequiresCallback');
        if (hf) js = hf.value;
    } catch (e) { }
    if (!js && w.callCallbackOnClose && w.callback) js = w.callback.indexOf('(') > 0 ? w.callback : w.callback + '()';

    if (!fromDialog) $.modal.close();
    setTimeout(function () { cntxEval(js); }, 0);
}

// The page closed itself after success; callbackJS is the callback call to run here.
function CntxWindowClose(callbackJS) {
    var w = _cntxWindow;
    if (w) { w.closed = true; _cntxWindow = null; }
    $.modal.close();
    setTimeout(function () { cntxEval(callbackJS); }, 0);
}

// Success with the window kept open (KeepOverlayOnSuccess): only the callback runs.
function CntxWindowCallback(callbackJS) {
    setTimeout(function () { cntxEval(callbackJS); }, 0);
}
