#!/usr/bin/env bash
# Serves the example web app (this folder) on http://127.0.0.1:8080/ with nginx in front of
# fastcgi-mono-server4 (Debian packages nginx and mono-fastcgi-server4).
#   examples/web/serve.sh start   builds 009 and 012 (and the parts they use) into bin/, starts both servers
#   examples/web/serve.sh stop    stops them
# EXAMPLEWEB_PORT (8080) and EXAMPLEWEB_FASTCGI_PORT (9000) change the ports; logs are in
# EXAMPLEWEB_RUN (/tmp/exampleweb).
set -euo pipefail
WEB=$(cd "$(dirname "$0")" && pwd)
REPO=$(cd "$WEB/../.." && pwd)
RUN=${EXAMPLEWEB_RUN:-/tmp/exampleweb}
PORT=${EXAMPLEWEB_PORT:-8080}
FASTCGI_PORT=${EXAMPLEWEB_FASTCGI_PORT:-9000}

stop() {
    if [ -f "$RUN/nginx.pid" ]; then
        kill "$(cat "$RUN/nginx.pid")" 2>/dev/null || true
        rm -f "$RUN/nginx.pid"
    fi
    if [ -f "$RUN/fastcgi.pid" ]; then
        kill "$(cat "$RUN/fastcgi.pid")" 2>/dev/null || true
        rm -f "$RUN/fastcgi.pid"
    fi
}

case "${1:-}" in
start)
    stop
    dotnet build -nologo -v q "$REPO/009_czZentaViaComponents/cz.ZentaVia.Components.csproj"
    mkdir -p "$WEB/bin" "$RUN"
    cp "$REPO"/012_czZentaViaWeb/bin/Debug/*.dll "$WEB/bin/"
    cp "$REPO"/009_czZentaViaComponents/bin/Debug/cz.ZentaVia.Components.dll "$WEB/bin/"
    bash "$WEB/clientlibs.sh"
    sed "s|@RUN@|$RUN|g; s|@WEB@|$WEB|g; s|@PORT@|$PORT|g; s|@FASTCGI_PORT@|$FASTCGI_PORT|g" "$WEB/nginx.conf" > "$RUN/nginx.conf"
    cd "$WEB"
    MONO_IOMAP=all setsid fastcgi-mono-server4 /applications=/:"$WEB" /socket=tcp:127.0.0.1:"$FASTCGI_PORT" \
        /loglevels=Standard /logfile="$RUN/fastcgi.log" > "$RUN/fastcgi.out" 2>&1 < /dev/null &
    echo $! > "$RUN/fastcgi.pid"
    nginx -e "$RUN/nginx-error.log" -c "$RUN/nginx.conf" -p "$RUN"
    # The first request compiles the app; wait until the home page answers.
    for i in $(seq 1 120); do
        if curl -s -o /dev/null -f "http://127.0.0.1:$PORT/Default.aspx"; then
            echo "Example web app: http://127.0.0.1:$PORT/"
            exit 0
        fi
        sleep 1
    done
    echo "Example web app did not answer; see $RUN/fastcgi.log and $RUN/nginx-error.log" >&2
    exit 1
    ;;
stop)
    stop
    ;;
*)
    echo "usage: $0 start|stop" >&2
    exit 2
    ;;
esac
