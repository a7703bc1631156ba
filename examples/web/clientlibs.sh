#!/usr/bin/env bash
# Installs the client libraries of the example web app from npm (package.json beside this file) and puts
# the files the 012 controls and js/imui.js load into js/ and css/ (not committed, see js/.gitignore):
# flatpickr with its locale scripts (012 CalendarSingleDay/MultiDay/Range: ~/js/flatpickr.js,
# ~/css/flatpickr-main.css, ~/js/flatpickr-<lang>.js defining the flatpiker_<language> objects that
# CalendarLocale names), SweetAlert2 and Notyf (UIAlertNotify's Swal and Notyf renderers, through js/imui.js).
set -euo pipefail
WEB=$(cd "$(dirname "$0")" && pwd)
cd "$WEB"
[ -f node_modules/flatpickr/dist/flatpickr.js ] || npm install --no-audit --no-fund --loglevel=error
mkdir -p js css
FP=node_modules/flatpickr/dist
cp "$FP/flatpickr.js" js/flatpickr.js
cp "$FP/flatpickr.css" css/flatpickr-main.css
# The controls include the locale script before flatpickr.js, so each names its locale through the global
# the npm locale file defines (window.cs.Czech, ..., window.default.english), with the range separator
# " - " that 012 CalendarLocale parses.
for entry in cs:czech:Czech sk:slovak:Slovak de:german:German ru:russian:Russian default:english:english; do
    IFS=: read -r code name export <<< "$entry"
    target=$code; [ "$code" = default ] && target=en
    { cat "$FP/l10n/$code.js"; echo; echo "var flatpiker_$name = Object.assign({}, window['$code'].$export, { rangeSeparator: ' - ' });"; } > "js/flatpickr-$target.js"
done
cp node_modules/sweetalert2/dist/sweetalert2.all.min.js js/sweetalert2.all.min.js
cp node_modules/notyf/notyf.min.js js/notyf.min.js
cp node_modules/notyf/notyf.min.css css/notyf.min.css
