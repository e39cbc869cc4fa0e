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
# The mail server's stand-in (stubs/Smtp).
"$ROOT/stubs/Smtp/start.sh"

# Windows' print spooler and networking (stubs/winspool, stubs/mpr), mapped for Mono: print jobs go to run/printer/.
mkdir -p "$RUN/lib"
gcc -shared -fPIC -o "$RUN/lib/libwinspool.so" "$ROOT/stubs/winspool/winspool.c"
gcc -shared -fPIC -o "$RUN/lib/libmpr.so" "$ROOT/stubs/mpr/mpr.c"
# Windows paths (stubs/winpath): preloaded into the FastCGI server, libc's file calls read c:\tmp\x as c:/tmp/x.
gcc -shared -fPIC -o "$RUN/lib/libwinpath.so" "$ROOT/stubs/winpath/winpath.c" -ldl
sed "s#</configuration>#<dllmap dll=\"i:winspool.drv\" target=\"$RUN/lib/libwinspool.so\"/><dllmap dll=\"i:mpr.dll\" target=\"$RUN/lib/libmpr.so\"/></configuration>#" \
  /etc/mono/config > "$RUN/mono-config"
export MONO_CONFIG="$RUN/mono-config" WINSPOOL_DIR="$RUN/printer"

# 2. The ASP.NET applications: 006_SylaLio/src at /, 001_part/src at /ws/, the partners' services (stubs/Partners) at /stubs/.
# Drive-letter paths of the code (c:\tmp ...) resolve under the working directory.
mkdir -p "$RUN/c:/tmp" "$RUN/c:/calranex" "$RUN/c:/upload" "$RUN/c:/dyclass" "$RUN/c:/B2B/Calranex/in" "$RUN/c:/B2B/Calranex/rcv" "$RUN/c:/B2B/Calranex/out" "$RUN/c:/B2B/Calranex/pendientes" "$RUN/c:/SylaLioPlantillas" "$RUN/c:/Webfhplantillas"
ln -sfn c: "$RUN/C:"
# The FTP senders (stubs/SendFTP), where the code starts them; what they are handed goes to run/ftp/.
mkdir -p "$RUN/c:/FH_IntercambioArchivos"
mcs -nologo -out:"$RUN/c:/tmp/SendFTP.exe" "$ROOT/stubs/SendFTP/SendFTP.cs"
cp "$RUN/c:/tmp/SendFTP.exe" "$RUN/c:/FH_IntercambioArchivos/SendFTPGaldevia.exe"
export SENDFTP_DIR="$RUN/ftp"
# The report templates and the long-distance mail read from c:\SylaLioPlantillas, the manifest from c:\Webfhplantillas.
cp "$ROOT"/006_SylaLio/Plantillas/*.xls "$ROOT/006_SylaLio/Plantillas/FormatoLDD.htm" "$RUN/c:/SylaLioPlantillas/"
cp "$ROOT/006_SylaLio/Plantillas/Manifiesto.xls" "$RUN/c:/Webfhplantillas/"
cd "$RUN"
LD_PRELOAD="$RUN/lib/libwinpath.so" nohup fastcgi-mono-server4 --socket=tcp:127.0.0.1:9000 \
  --applications="/:$ROOT/006_SylaLio/src,/ws:$ROOT/001_part/src,/stubs:$ROOT/stubs/Partners" \
  --logfile="$RUN/fastcgi.log" --loglevels=Standard > "$RUN/fastcgi.out" 2>&1 &
echo $! > "$RUN/fastcgi.pid"

# 3. nginx in front of it on 127.0.0.1:8080.
sed "s#@RUN@#$RUN#g" "$ROOT/nginx.conf" > "$RUN/nginx/nginx.conf"
nginx -c "$RUN/nginx/nginx.conf" -p "$RUN/nginx"

for i in $(seq 1 60); do
  if curl -sf -o /dev/null "http://127.0.0.1:8080/ws/Service.asmx?WSDL" && curl -sf -o /dev/null "http://127.0.0.1:8080/InicioSesion.aspx"; then break; fi
  sleep 1
done
echo "The program runs at http://127.0.0.1:8080/ (web service: http://127.0.0.1:8080/ws/Service.asmx)"
