#!/bin/bash
# Stops what start.sh started: the TDS front end and the private MariaDB.
HERE="$(cd "$(dirname "$0")" && pwd)"
RUN="$(cd "$HERE/../.." && pwd)/run/sqlserver"
for p in tds mariadb; do
  f="$RUN/$p.pid"
  [ -f "$f" ] || continue
  pid="$(cat "$f")"
  kill "$pid" 2>/dev/null
  for _ in $(seq 1 60); do kill -0 "$pid" 2>/dev/null || break; sleep 0.5; done
  rm -f "$f"
done
