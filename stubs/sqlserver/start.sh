#!/usr/bin/env bash
# Stand-in for SQL Server: starts Debian's MariaDB on 127.0.0.1 in a data folder of its own, then the
# T-SQL rewriting proxy in front of it (proxy.js), waits until both answer, and loads setup.sql and the
# program's schema (db/schema.sql). Does nothing that is already done.
set -e
here=$(cd "$(dirname "$0")" && pwd)
top=$(cd "$here/../.." && pwd)
data=${MARIADB_DATA:-$top/work/mariadb}
export MARIADB_PORT=${MARIADB_PORT:-13306} SQLSERVER_PORT=${SQLSERVER_PORT:-11433}
sql() { mariadb --socket="$data/mysqld.sock" -uroot "$@"; }

if ! sql -e 'select 1' >/dev/null 2>&1; then
  if [ ! -d "$data/mysql" ]; then
    mkdir -p "$data"
    mariadb-install-db --user="$(id -un)" --datadir="$data" >"$data/install.log" 2>&1
  fi
  nohup mariadbd --no-defaults --user="$(id -un)" --datadir="$data" --socket="$data/mysqld.sock" \
    --pid-file="$data/mysqld.pid" --bind-address=127.0.0.1 --port="$MARIADB_PORT" \
    --lower-case-table-names=1 --log-error="$data/error.log" >/dev/null 2>&1 &
  for i in $(seq 60); do sql -e 'select 1' >/dev/null 2>&1 && break; sleep 1; done
fi
sql < "$here/setup.sql"
sql fileinspection < "$top/db/schema.sql"

if ! (exec 3<>/dev/tcp/127.0.0.1/"$SQLSERVER_PORT") 2>/dev/null; then
  nohup node "$here/proxy.js" >"$data/proxy.log" 2>&1 &
  for i in $(seq 30); do (exec 3<>/dev/tcp/127.0.0.1/"$SQLSERVER_PORT") 2>/dev/null && break; sleep 0.5; done
fi
echo "SQL Server stand-in: 127.0.0.1:$SQLSERVER_PORT (MariaDB on $MARIADB_PORT, data in $data)"
