#!/bin/bash
# Starts SQL Server's stand-in: a private MariaDB (127.0.0.1:3306) loaded with db/*.sql,
# and the TDS front end on 127.0.0.1:1433 that hands every statement on to it.
set -e
HERE="$(cd "$(dirname "$0")" && pwd)"
ROOT="$(cd "$HERE/../.." && pwd)"
RUN="$ROOT/run/sqlserver"
DATA="$RUN/mariadb"
SOCK="$RUN/mariadb.sock"
mkdir -p "$RUN/tmp"
MARIADBD="$(command -v mariadbd || echo /usr/sbin/mariadbd)"
USEROPT=""; [ "$(id -u)" = 0 ] && USEROPT="--user=root"
OPTS="--no-defaults --datadir=$DATA --lower-case-table-names=1 --tmpdir=$RUN/tmp"

alive() { [ -f "$1" ] && kill -0 "$(cat "$1")" 2>/dev/null; }

if ! alive "$RUN/mariadb.pid"; then
  if [ ! -d "$DATA/mysql" ]; then
    mariadb-install-db $OPTS $USEROPT --auth-root-authentication-method=normal --skip-test-db > "$RUN/mariadb-install.log" 2>&1
  fi
  "$MARIADBD" $OPTS $USEROPT --socket="$SOCK" --port=3306 --bind-address=127.0.0.1 \
    --pid-file="$RUN/mariadb.pid" --log-error="$RUN/mariadb.log" \
    --character-set-server=utf8mb4 --collation-server=utf8mb4_general_ci \
    --sql-mode=STRICT_TRANS_TABLES,NO_ENGINE_SUBSTITUTION >> "$RUN/mariadb.log" 2>&1 &
  for _ in $(seq 1 120); do
    mariadb-admin --no-defaults --socket="$SOCK" -uroot ping > /dev/null 2>&1 && break
    kill -0 $! 2>/dev/null || { tail -20 "$RUN/mariadb.log"; exit 1; }
    sleep 0.5
  done
fi

shopt -s nullglob
LC_COLLATE=C
for f in "$ROOT"/db/*.sql; do
  echo "loading $f"
  mariadb --no-defaults --socket="$SOCK" -uroot < "$f"
done
# Each customer database is made from one template; its first line lists the databases.
T="$ROOT/db/customer.sql.in"
for b in $(sed -n '1s/^-- bases://p' "$T"); do
  sed "s/@BASE@/$b/g" "$T" | mariadb --no-defaults --socket="$SOCK" -uroot
done

if ! alive "$RUN/tds.pid"; then
  dotnet build "$HERE/SqlServer.csproj" -c Release -nologo -v q -o "$RUN/bin" > "$RUN/build.log" 2>&1 || { cat "$RUN/build.log"; exit 1; }
  nohup dotnet "$RUN/bin/SqlServer.dll" > "$RUN/tds.log" 2>&1 &
  echo $! > "$RUN/tds.pid"
  until (exec 3<>/dev/tcp/127.0.0.1/1433) 2>/dev/null; do
    kill -0 "$(cat "$RUN/tds.pid")" 2>/dev/null || { cat "$RUN/tds.log"; exit 1; }
    sleep 0.5
  done
fi
echo "SQL Server stand-in on 127.0.0.1:1433 (MariaDB 127.0.0.1:3306, root without password)"
