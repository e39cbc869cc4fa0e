#!/bin/bash
# Stops what start.sh started: the SMTP stand-in.
HERE="$(cd "$(dirname "$0")" && pwd)"
f="$(cd "$HERE/../.." && pwd)/run/smtp/smtp.pid"
[ -f "$f" ] && kill "$(cat "$f")" 2>/dev/null
rm -f "$f"
exit 0
