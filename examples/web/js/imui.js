/* imui: the site's client side of 012 UIAlertNotify. The page's start-up script pushes SweetAlert2 option
   objects (SwalRenderer) to imui.alerts.queue.items and calls imui.alerts.queue.process() on document
   ready, which shows them one after another; NotyfRenderer writes imui.notify.show(style, html, options)
   calls, shown as Notyf toasts. Needs js/sweetalert2.all.min.js, js/notyf.min.js and css/notyf.min.css
   (copied from npm by clientlibs.sh). */
var imui = {
    alerts: {
        queue: {
            items: [],
            running: false,
            process: function () {
                var q = imui.alerts.queue;
                if (q.running || q.items.length == 0) return;
                q.running = true;
                Swal.fire(q.items.shift()).then(function () {
                    q.running = false;
                    q.process();
                });
            }
        }
    },
    notify: {
        colors: { info: '#3b82c4', question: '#6c5fc7', success: '#3dc763', warning: '#e6a700', error: '#ed3d3d' },
        notyf: null,
        show: function (style, html, options) {
            var n = imui.notify;
            if (!n.notyf) {
                var types = [];
                for (var t in n.colors) types.push({ type: t, background: n.colors[t], icon: false });
                n.notyf = new Notyf({ types: types, position: { x: 'right', y: 'top' } });
            }
            var o = { type: style, message: html };
            if (options) for (var k in options) o[k] = options[k];
            return n.notyf.open(o);
        }
    }
};
