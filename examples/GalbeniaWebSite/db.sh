#!/usr/bin/env bash
# Starts what Goods.gspx needs: Debian's MariaDB on 127.0.0.1:3306 (root, no password; a fresh data
# folder with goods.sql loaded) and memcached on 127.0.0.1:11211, the ports web.config names. Usage: db.sh
# Stops both on Ctrl-C or TERM.
set -eu
site="$(cd "$(dirname "$0")" && pwd)"
port=3306
run="$(mktemp -d)"
mariadb-install-db --no-defaults --datadir="$run/db" --auth-root-authentication-method=normal --skip-test-db > "$run/install.log"
mariadbd --no-defaults --datadir="$run/db" --socket="$run/s" --port="$port" --bind-address=127.0.0.1 --user=root > "$run/mariadb.log" 2>&1 &
db=$!
memcached -l 127.0.0.1 -p 11211 -U 0 -u root &
mc=$!
trap 'kill $db $mc 2>/dev/null; wait; rm -rf "$run"' EXIT
trap 'exit 0' INT TERM
for i in $(seq 50); do mariadb --no-defaults -h127.0.0.1 -P"$port" -uroot -e 'SELECT 1' >/dev/null 2>&1 && break; sleep 0.2; done
mariadb --no-defaults -h127.0.0.1 -P"$port" -uroot --default-character-set=utf8mb4 < "$site/goods.sql"
echo "MariaDB on 127.0.0.1:$port, memcached on 127.0.0.1:11211"
wait
