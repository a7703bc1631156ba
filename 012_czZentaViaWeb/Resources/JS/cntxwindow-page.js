/* Context window, the page inside the window (ContextWindowMaster): keeps the scroll position across
   postbacks in __CNTX_SCROLLX / __CNTX_SCROLLY (written by ContextPage) and lets a postback go only once
   until the page is back (or after reEnableTimeout ms, when not 0). */
function cntxSaveScroll() {
    var x = document.getElementById('__CNTX_SCROLLX');
    var y = document.getElementById('__CNTX_SCROLLY');
    if (x) x.value = window.pageXOffset || document.documentElement.scrollLeft || 0;
    if (y) y.value = window.pageYOffset || document.documentElement.scrollTop || 0;
}

function CntxWindowOverrideAspNet(reEnableTimeout) {
    var form = document.forms[0];
    if (!form) return;
    var posting = false;

    function begin() {
        if (posting) return false;
        posting = true;
        cntxSaveScroll();
        if (reEnableTimeout > 0) setTimeout(function () { posting = false; }, reEnableTimeout);
        return true;
    }

    $(form).on('submit', function (e) {
        if (e.isDefaultPrevented()) return;
        if (!begin()) e.preventDefault();
    });

    if (typeof window.__doPostBack === 'function') {
        var doPostBack = window.__doPostBack;
        window.__doPostBack = function (target, argument) {
            if (!begin()) return;
            doPostBack(target, argument);
        };
    }
}

function CntxScrollRestore() {
    var x = document.getElementById('__CNTX_SCROLLX');
    var y = document.getElementById('__CNTX_SCROLLY');
    window.scrollTo(x ? parseInt(x.value, 10) || 0 : 0, y ? parseInt(y.value, 10) || 0 : 0);
}
