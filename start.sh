#!/usr/bin/env bash
# Starts the program on this machine: the databases, the FastCGI server and nginx.
# Everything binds to 127.0.0.1; pids and logs go to run/. Stop it with ./stop.sh.
set -euo pipefail
ROOT=$(cd "$(dirname "$0")" && pwd)
RUN="$ROOT/run"
mkdir -p "$RUN/nginx"
export MONO_IOMAP=all
# FreeTDS (the code's ODBC connections) finds the SQL Server stand-in's port here.
export TDSPORT=1433

# 1. MariaDB and the SQL Server stand-in (stubs/SqlServer).
if [ -x "$ROOT/stubs/SqlServer/start.sh" ]; then "$ROOT/stubs/SqlServer/start.sh"; fi

# 2. The ASP.NET applications: 006_SylaLio/src at /, 001_part/src at /ws/.
# Drive-letter paths of the code (c:\tmp ...) resolve under the working directory.
mkdir -p "$RUN/c:/tmp" "$RUN/c:/SylaLioPlantillas"
# The report templates read from c:\SylaLioPlantillas.
cp "$ROOT"/006_SylaLio/Plantillas/*.xls "$RUN/c:/SylaLioPlantillas/"
cd "$RUN"
nohup fastcgi-mono-server4 --socket=tcp:127.0.0.1:9000 \
  --applications="/:$ROOT/006_SylaLio/src,/ws:$ROOT/001_part/src" \
  --logfile="$RUN/fastcgi.log" --loglevels=Standard > "$RUN/fastcgi.out" 2>&1 &
echo $! > "$RUN/fastcgi.pid"

# 3. nginx in front of it on 127.0.0.1:8080.
sed "s#@RUN@#$RUN#g" "$ROOT/nginx.conf" > "$RUN/nginx/nginx.conf"
nginx -c "$RUN/nginx/nginx.conf" -p "$RUN/nginx"

for i in $(seq 1 60); do
  if curl -s -o /dev/null "http://127.0.0.1:8080/ws/Service.asmx"; then break; fi
  sleep 1
done
echo "The program runs at http://127.0.0.1:8080/ (web service: http://127.0.0.1:8080/ws/Service.asmx)"
