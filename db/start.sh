#!/usr/bin/env bash
# Makes PostgreSQL ready for IncuBird on this machine: installs Debian's postgresql if it is
# missing, starts its cluster, creates the role and database incubird (password incubird) if
# they are missing and applies db/schema.sql. It can be run again without harm.
set -euo pipefail
cd "$(dirname "$0")"

if ! command -v pg_lsclusters >/dev/null; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq postgresql >/dev/null
fi

read -r version cluster status <<<"$(pg_lsclusters -h | awk 'NR == 1 {print $1, $2, $4}')"
if [ "$status" != "online" ]; then
    pg_ctlcluster "$version" "$cluster" start
fi

as_postgres() { runuser -u postgres -- psql -v ON_ERROR_STOP=1 -qAt "$@"; }
[ "$(as_postgres -c "SELECT 1 FROM pg_roles WHERE rolname = 'incubird'")" = 1 ] ||
    as_postgres -c "CREATE ROLE incubird LOGIN PASSWORD 'incubird'"
[ "$(as_postgres -c "SELECT 1 FROM pg_database WHERE datname = 'incubird'")" = 1 ] ||
    as_postgres -c "CREATE DATABASE incubird OWNER incubird"

PGPASSWORD=incubird psql -h localhost -U incubird -d incubird -v ON_ERROR_STOP=1 -q -f schema.sql
echo "PostgreSQL $version/$cluster is ready: database incubird on localhost:5432"
