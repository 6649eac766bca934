#!/usr/bin/env bash
# STAND-IN for the payroll program's SQL Server database: starts a PostgreSQL cluster in a
# temporary folder on 127.0.0.1 with ImportDSN/PaieSchema.sql loaded, and the SqlServerProxy
# in front of it. `paie-db.sh start` prints the ODBC connection string; `paie-db.sh stop` ends both.
# PAIE_DB_PORT (default 55433) is the proxy's port, PostgreSQL listens on the next one.
set -euo pipefail
root="$(cd "$(dirname "$0")/.." && pwd)"
port="${PAIE_DB_PORT:-55433}"
state="${TMPDIR:-/tmp}/paie-db-$port"
pgbin="$(ls -d /usr/lib/postgresql/*/bin | sort -V | tail -n 1)"
as_pg() { if [ "$(id -u)" = 0 ]; then runuser -u postgres -- "$@"; else "$@"; fi; }
case "${1:-}" in
  start)
    "$0" stop >/dev/null 2>&1 || true
    mkdir -p "$state"; chmod 777 "$state"
    as_pg "$pgbin/initdb" -D "$state/data" -A trust -U postgres >/dev/null
    as_pg "$pgbin/pg_ctl" -D "$state/data" -l "$state/postgres.log" -w \
      -o "-p $((port + 1)) -k $state -c listen_addresses=127.0.0.1" start >/dev/null
    psql -q -h 127.0.0.1 -p $((port + 1)) -U postgres -c "CREATE ROLE paie LOGIN" -c "CREATE DATABASE paie OWNER paie"
    psql -q -v ON_ERROR_STOP=1 -h 127.0.0.1 -p $((port + 1)) -U paie -d paie -f "$root/ImportDSN/PaieSchema.sql"
    nohup mono "$root/stubs/SqlServerProxy/bin/Debug/net48/SqlServerProxy.exe" "$port" $((port + 1)) > "$state/proxy.log" 2>&1 &
    echo $! > "$state/proxy.pid"
    for _ in $(seq 50); do grep -q listening "$state/proxy.log" && break; sleep 0.2; done
    echo "Provider=MSDASQL;Driver={PostgreSQL Unicode};Server=127.0.0.1;Port=$port;Database=paie;Uid=paie;Pwd=paie;UseServerSidePrepare=0"
    ;;
  stop)
    [ -f "$state/proxy.pid" ] && kill "$(cat "$state/proxy.pid")" 2>/dev/null || true
    [ -d "$state/data" ] && as_pg "$pgbin/pg_ctl" -D "$state/data" -m fast -w stop >/dev/null || true
    rm -rf "$state"
    ;;
  *) echo "usage: $0 start|stop" >&2; exit 2 ;;
esac
