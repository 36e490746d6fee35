#!/usr/bin/env bash
# Run as root. Installs what is missing from Debian's packages (mono-complete, xvfb, the
# PostgreSQL server), starts the local cluster, gives role postgres the password that the
# programs' connection strings carry, creates database prt when missing and applies schema.sql,
# which recreates its tables. Safe to run again.
set -euo pipefail
cd "$(dirname "$0")"

missing=""
command -v mono >/dev/null || missing="$missing mono-complete"
command -v xvfb-run >/dev/null || missing="$missing xvfb"
ls /usr/lib/postgresql/*/bin/postgres >/dev/null 2>&1 || missing="$missing postgresql"
if [ -n "$missing" ]; then
	apt-get update -qq
	DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $missing
fi

if [ -z "$(pg_lsclusters -h)" ]; then
	pg_createcluster "$(ls /usr/lib/postgresql | sort -V | tail -n 1)" main
fi
pg_lsclusters -h | while read -r version cluster port status rest; do
	[ "$status" = online ] || pg_ctlcluster "$version" "$cluster" start
done

as_postgres() { (cd / && runuser -u postgres -- "$@"); }
as_postgres psql -q -c "ALTER ROLE postgres PASSWORD 'YOUR_PASSWORD'"
as_postgres psql -tAc "SELECT 1 FROM pg_database WHERE datname='prt'" | grep -q 1 || as_postgres createdb prt
as_postgres psql -q -v ON_ERROR_STOP=1 -d prt < schema.sql
