/* Modal dialog for jQuery, the form SimpleModal gives the context window:
     $.modal(data, options)  shows data (HTML string, element or jQuery object) over a page overlay,
     $(selector).modal(options) shows the selected elements, $.modal.close() closes the dialog.
   Options: overlayClose (a click on the overlay closes; window.simplemodal_overlay_click, when set,
   is called instead), escClose, closeHTML (close link, '' for none), containerCss, dataCss, zIndex,
   onShow(dialog), onClose(dialog). dialog = { overlay, container, wrap, data }. */
(function ($) {
    var current = null;

    var defaults = {
        overlayClose: false,
        escClose: false,
        closeHTML: '<a class="modalCloseImg" title="Close"></a>',
        containerCss: {},
        dataCss: {},
        zIndex: 1000,
        onShow: null,
        onClose: null
    };

    function center(dialog) {
        var c = dialog.container;
        var top = Math.max(0, ($(window).height() - c.outerHeight()) / 2);
        var left = Math.max(0, ($(window).width() - c.outerWidth()) / 2);
        c.css({ top: top + 'px', left: left + 'px' });
    }

    function close() {
        if (!current) return;
        var dialog = current;
        current = null;
        $(document).off('keydown.simplemodal');
        $(window).off('resize.simplemodal');
        if (typeof dialog.options.onClose === 'function') dialog.options.onClose.call(dialog, dialog);
        dialog.container.remove();
        dialog.overlay.remove();
    }

    $.modal = function (data, options) {
        if (current) close();
        var opts = $.extend({}, defaults, options);

        var dialog = { options: opts };
        dialog.overlay = $('<div id="simplemodal-overlay" class="simplemodal-overlay"></div>')
            .css({ position: 'fixed', left: 0, top: 0, width: '100%', height: '100%', zIndex: opts.zIndex })
            .appendTo('body');
        dialog.container = $('<div id="simplemodal-container" class="simplemodal-container"></div>')
            .css($.extend({ position: 'fixed', zIndex: opts.zIndex + 1 }, opts.containerCss))
            .appendTo('body');
        if (opts.closeHTML)
            $(opts.closeHTML).addClass('simplemodal-close').appendTo(dialog.container);
        dialog.wrap = $('<div class="simplemodal-wrap"></div>').appendTo(dialog.container);
        dialog.data = $(typeof data === 'string' ? $.parseHTML(data) : data).css(opts.dataCss).show().appendTo(dialog.wrap);

        dialog.container.on('click', '.simplemodal-close', function (e) { e.preventDefault(); close(); });
        dialog.overlay.on('click', function () {
            if (typeof window.simplemodal_overlay_click === 'function') window.simplemodal_overlay_click();
            else if (opts.overlayClose) close();
        });
        if (opts.escClose)
            $(document).on('keydown.simplemodal', function (e) { if (e.keyCode == 27) close(); });
        $(window).on('resize.simplemodal', function () { center(dialog); });

        current = dialog;
        center(dialog);
        if (typeof opts.onShow === 'function') opts.onShow.call(dialog, dialog);
        return dialog;
    };

    $.modal.close = close;
    $.modal.center = function () { if (current) center(current); };
    $.modal.current = function () { return current; };

    $.fn.modal = function (options) {
        return $.modal(this, options);
    };
})(jQuery);
