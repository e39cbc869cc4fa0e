#!/bin/bash
# Starts the mail server's stand-in: SMTP on 127.0.0.1:2525, each message into run/mail/.
set -e
HERE="$(cd "$(dirname "$0")" && pwd)"
ROOT="$(cd "$HERE/../.." && pwd)"
RUN="$ROOT/run/smtp"
mkdir -p "$RUN" "$ROOT/run/mail"
if ! { [ -f "$RUN/smtp.pid" ] && kill -0 "$(cat "$RUN/smtp.pid")" 2>/dev/null; }; then
  dotnet build "$HERE/Smtp.csproj" -c Release -nologo -v q -o "$RUN/bin" > "$RUN/build.log" 2>&1 || { cat "$RUN/build.log"; exit 1; }
  nohup dotnet "$RUN/bin/Smtp.dll" "$ROOT/run/mail" > "$RUN/smtp.log" 2>&1 &
  echo $! > "$RUN/smtp.pid"
  until (exec 3<>/dev/tcp/127.0.0.1/2525) 2>/dev/null; do
    kill -0 "$(cat "$RUN/smtp.pid")" 2>/dev/null || { cat "$RUN/smtp.log"; exit 1; }
    sleep 0.5
  done
fi
echo "SMTP stand-in on 127.0.0.1:2525 (mail in run/mail/)"
