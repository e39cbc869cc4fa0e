#!/usr/bin/env bash
# Stops what ./start.sh started.
ROOT=$(cd "$(dirname "$0")" && pwd)
RUN="$ROOT/run"
[ -f "$RUN/nginx/nginx.pid" ] && nginx -c "$RUN/nginx/nginx.conf" -p "$RUN/nginx" -s stop 2>/dev/null
[ -f "$RUN/fastcgi.pid" ] && kill "$(cat "$RUN/fastcgi.pid")" 2>/dev/null && rm -f "$RUN/fastcgi.pid"
"$ROOT/stubs/Smtp/stop.sh"
if [ -x "$ROOT/stubs/SqlServer/stop.sh" ]; then "$ROOT/stubs/SqlServer/stop.sh"; fi
exit 0
