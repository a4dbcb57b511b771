#!/usr/bin/env bash
# Starts the SQL Server stand-in and runs a command against it: a private MariaDB on 127.0.0.1:3307 (its own
# data folder, installed from Debian's packages when missing) with db/schema.sql loaded into a fresh database
# ERP, and the TDS stand-in of this folder on 127.0.0.1:1433. Stops both by PID when the command ends.
# Use: bash stubs/SqlServer/start.sh COMMAND [ARGS...]
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
top=$(cd "$here/../.." && pwd)
export PATH="$PATH:/usr/sbin:/sbin"

if ! command -v mariadbd >/dev/null; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mariadb-server >/dev/null
fi

data=$(mktemp -d)
pids=""
stop() {
  rc=$?
  kill $pids 2>/dev/null || true
  wait $pids 2>/dev/null || true
  rm -rf "$data"
  exit $rc
}
trap stop EXIT

mariadb-install-db --no-defaults --user=root --datadir="$data/db" --lower-case-table-names=1 \
  --auth-root-authentication-method=normal --skip-test-db >"$data/install.log" 2>&1
mariadbd --no-defaults --user=root --datadir="$data/db" --socket="$data/sock" --pid-file="$data/pid" \
  --port=3307 --bind-address=127.0.0.1 --lower-case-table-names=1 --character-set-server=utf8mb4 \
  --collation-server=utf8mb4_general_ci --skip-log-bin >"$data/mariadb.log" 2>&1 &
pids="$!"
for i in $(seq 100); do
  mariadb-admin --no-defaults --socket="$data/sock" ping >/dev/null 2>&1 && break
  sleep 0.2
done
mariadb --no-defaults --socket="$data/sock" -e "CREATE DATABASE ERP"
mariadb --no-defaults --socket="$data/sock" ERP <"$top/db/schema.sql"

dotnet build -nologo -v q "$here/SqlServer.csproj" >"$data/build.log" || { cat "$data/build.log"; exit 1; }
dotnet "$here/bin/Debug/net10.0/SqlServer.dll" &
pids="$pids $!"
for i in $(seq 100); do
  (exec 3<>/dev/tcp/127.0.0.1/1433) 2>/dev/null && break
  sleep 0.2
done

"$@"
