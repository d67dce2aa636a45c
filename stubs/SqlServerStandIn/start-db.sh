#!/bin/bash
# Stand-in for SQL Server: starts a private PostgreSQL 15 cluster for the SQL Server stand-in
# (initdb + pg_ctl as user postgres, listening on 127.0.0.1 only, on a free port, data under .db/ in
# the build tree), and when schema files are given, creates the database afresh and loads them:
# *.pg.sql files as they are, any other file as a SQL Server script translated by schema2pg.py.
# Running it again while the cluster runs reuses it. Prints the line
#   export WFM_DB_CONNECTION='Host=127.0.0.1;Port=...;Database=workforce;Username=postgres'
# on stdout (everything else goes to stderr), so use it as
#   eval "$(stubs/SqlServerStandIn/start-db.sh 009_WorkforceLorlaTor/Schema/Workforce.sql 009_WorkforceLorlaTor/Schema/Routines.pg.sql)"
# Stop the cluster with: start-db.sh --stop. With --keep first, the schema files are loaded only
# into a database that does not exist yet, so the program's data survives a restart.
# Settings: WFM_DB_DIR (folder for the cluster), WFM_DB_NAME (database, default workforce), PG_BIN.
set -e
here="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)"
root="$(cd "$here/../.." && pwd)"
pgbin="${PG_BIN:-/usr/lib/postgresql/15/bin}"
dir="${WFM_DB_DIR:-$root/.db}"
db="${WFM_DB_NAME:-workforce}"

as_postgres() {
    if [ "$(id -u)" = 0 ]; then runuser -u postgres -- "$@"; else "$@"; fi
}

mkdir -p "$dir"
if [ "$(id -u)" = 0 ]; then chown postgres: "$dir"; fi
if ! as_postgres test -w "$dir"; then
    # The postgres user cannot reach the build tree: keep the cluster under /tmp instead.
    dir="/tmp/wfm-db-$(echo "$root" | md5sum | cut -c1-8)"
    mkdir -p "$dir"
    if [ "$(id -u)" = 0 ]; then chown postgres: "$dir"; fi
fi
data="$dir/data"
keep=
if [ "$1" = "--keep" ]; then keep=1; shift; fi

if [ "$1" = "--stop" ]; then
    if [ -f "$data/PG_VERSION" ]; then as_postgres "$pgbin/pg_ctl" -D "$data" -m fast -w stop >&2 || true; fi
    exit 0
fi

if [ ! -f "$data/PG_VERSION" ]; then
    as_postgres "$pgbin/initdb" -D "$data" -U postgres -A trust -E UTF8 --no-locale >"$dir/initdb.log" 2>&1 \
        || { cat "$dir/initdb.log" >&2; exit 1; }
    cat >>"$data/postgresql.conf" <<CONF
# SQL Server stand-in: private, throwaway cluster.
listen_addresses = '127.0.0.1'
unix_socket_directories = ''
max_prepared_transactions = 20
fsync = off
synchronous_commit = off
full_page_writes = off
CONF
fi

if as_postgres "$pgbin/pg_ctl" -D "$data" status >/dev/null 2>&1 && [ -f "$dir/port" ]; then
    port="$(cat "$dir/port")"
else
    port="$(python3 -c 'import socket; s = socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])')"
    echo "$port" >"$dir/port"
    as_postgres "$pgbin/pg_ctl" -D "$data" -l "$dir/server.log" -w -t 60 -o "-p $port" start >&2 \
        || { cat "$dir/server.log" >&2; exit 1; }
fi

run_psql() {
    psql -X -q -v ON_ERROR_STOP=1 -h 127.0.0.1 -p "$port" -U postgres "$@"
}

exists() {
    run_psql -d postgres -tAc "SELECT 1 FROM pg_database WHERE datname = '$db'" | grep -q 1
}

if [ $# -gt 0 ] && ! { [ -n "$keep" ] && exists; }; then
    run_psql -d postgres -c "DROP DATABASE IF EXISTS \"$db\" WITH (FORCE)" -c "CREATE DATABASE \"$db\"" >&2
    run_psql -d "$db" -f "$here/compat.pg.sql" >&2
    for schema in "$@"; do
        case "$schema" in
            *.pg.sql) run_psql -d "$db" -f "$schema" >&2 ;;
            *) python3 "$here/schema2pg.py" "$schema" | run_psql -d "$db" >&2 ;;
        esac
    done
elif ! exists; then
    run_psql -d postgres -c "CREATE DATABASE \"$db\"" >&2
    run_psql -d "$db" -f "$here/compat.pg.sql" >&2
fi

connection="Host=127.0.0.1;Port=$port;Database=$db;Username=postgres"
echo "$connection" >"$dir/connection"
export WFM_DB_CONNECTION="$connection"
echo "export WFM_DB_CONNECTION='$connection'"
