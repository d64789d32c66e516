#!/usr/bin/env bash
# Builds the site and serves it on 127.0.0.1: MariaDB, fastcgi-mono-server4 and nginx.
#   bash site.sh start   serves web/ on port PORT (8080), the database in .data/, until Ctrl-C
#   bash site.sh test    builds, serves a temporary copy of web/ on ports of its own (TEST_PORT,
#                        TEST_DB_PORT), runs the tests and stops what it started
set -euo pipefail
top=$(cd "$(dirname "$0")" && pwd)
me=$(id -un)
run=$(mktemp -d)
pids=()

stop_site() {
    [ -f "$run/nginx.pid" ] && kill "$(cat "$run/nginx.pid")" 2>/dev/null || true
    [ -S "$run/mysql.sock" ] && mariadb-admin --no-defaults -S "$run/mysql.sock" -u root shutdown 2>/dev/null || true
    [ ${#pids[@]} -gt 0 ] && kill "${pids[@]}" 2>/dev/null || true
    wait 2>/dev/null || true
}

# web root, web port, database folder: the database port is the one web.config names.
start_site() {
    local web=$1 port=$2 data=$3 dbport fresh=
    dbport=$(grep -o 'Port=[0-9]*' "$web/web.config" | cut -d= -f2)
    if [ ! -d "$data/mysql" ]; then
        mkdir -p "$data"
        mariadb-install-db --no-defaults --datadir="$data" --user="$me" \
            --auth-root-authentication-method=normal --skip-test-db > "$run/install-db.log"
        fresh=1
    fi
    mariadbd --no-defaults --datadir="$data" --user="$me" --port="$dbport" --bind-address=127.0.0.1 \
        --skip-name-resolve --socket="$run/mysql.sock" --pid-file="$run/mysql.pid" --log-error="$run/mysql.log" &
    pids+=($!)
    for _ in $(seq 60); do
        mariadb-admin --no-defaults -S "$run/mysql.sock" -u root ping > /dev/null 2>&1 && break
        sleep 1
    done
    if [ -n "$fresh" ]; then
        mariadb --no-defaults -S "$run/mysql.sock" -u root <<'SQL'
CREATE DATABASE backend CHARACTER SET utf8mb4;
CREATE USER backend@'127.0.0.1' IDENTIFIED BY 'backend';
GRANT ALL ON backend.* TO backend@'127.0.0.1';
SQL
        mariadb --no-defaults -S "$run/mysql.sock" -u root backend < "$web/App_Data/schema.sql"
    fi

    MONO_IOMAP=all fastcgi-mono-server4 /applications=/:"$web" /socket=unix:"$run/fastcgi.sock" \
        > "$run/fastcgi.log" 2>&1 &
    pids+=($!)

    mkdir -p "$run/nginx"
    cat > "$run/nginx.conf" <<CONF
user $me;
worker_processes 1;
pid $run/nginx.pid;
error_log $run/nginx-error.log;
events {}
http {
    include /etc/nginx/mime.types;
    access_log off;
    server {
        listen 127.0.0.1:$port;
        root $web;
        location ~ ^/(bin|App_Data)/ { return 404; }
        location ~ \.(aspx|asmx|ashx|asax|ascx|axd|master|config)$ {
            include /etc/nginx/fastcgi_params;
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_param PATH_INFO "";
            fastcgi_pass unix:$run/fastcgi.sock;
        }
    }
}
CONF
    nginx -c "$run/nginx.conf" -p "$run/nginx"
    for _ in $(seq 120); do
        curl -sf -o /dev/null "http://127.0.0.1:$port/errorpagebase.aspx" && return 0
        sleep 1
    done
    echo "the site did not start; logs in $run" >&2
    return 1
}

trap stop_site EXIT
trap 'exit 130' INT TERM
case "${1:-start}" in
start)
    dotnet build "$top/Site.csproj"
    start_site "$top/web" "${PORT:-8080}" "$top/.data"
    echo "Serving $top/web on http://127.0.0.1:${PORT:-8080}/ (Ctrl-C stops it)"
    wait
    ;;
test)
    dotnet build "$top/tests/Tests.csproj"
    cp -r "$top/web" "$run/web"
    cp "$top"/tests/pages/*.aspx "$run/web/"
    sed -i "s/Port=[0-9]*/Port=${TEST_DB_PORT:-13306}/" "$run/web/web.config"
    start_site "$run/web" "${TEST_PORT:-18080}" "$run/data"
    SITE_URL="http://127.0.0.1:${TEST_PORT:-18080}" WEB_ROOT="$run/web" \
        dotnet test "$top/tests/Tests.csproj" --no-build
    ;;
*)
    echo "usage: bash site.sh [start|test]" >&2
    exit 2
    ;;
esac
