#!/usr/bin/env bash
# Starts the back end: the SQL Server stand-in (stubs/SqlServer), fastcgi-mono-server4 on web/ and
# nginx in front of it, all on 127.0.0.1. Ctrl-C stops all three.
# Environment: SQL_PORT (14330; web/web.config names the same port), FCGI_PORT (9000),
# WEB_PORT (8080), DB_FILE (run/Resources.db, made from the schema when new).
set -euo pipefail
cd "$(dirname "$0")"
SQL_PORT=${SQL_PORT:-14330}
FCGI_PORT=${FCGI_PORT:-9000}
WEB_PORT=${WEB_PORT:-8080}
RUN_DIR=$PWD/run/$WEB_PORT
DB_FILE=${DB_FILE:-$PWD/run/Resources.db}
# The password that web/web.config holds encrypted.
SQL_PASSWORD=TeacherRecords2024
SQL_SERVER=stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll

if [ ! -f web/bin/Web.dll ] || [ ! -f "$SQL_SERVER" ]; then
    dotnet build BackEnd.sln
fi
mkdir -p "$RUN_DIR" "$(dirname "$DB_FILE")"

pids=()
cleanup() { kill "${pids[@]}" 2>/dev/null || true; wait; }
trap cleanup EXIT
trap 'exit 130' INT TERM

dotnet "$SQL_SERVER" --port "$SQL_PORT" --db "$DB_FILE" --schema RecordDataService/schema.sql \
    --user sa --password "$SQL_PASSWORD" &
pids+=($!)
fastcgi-mono-server4 /applications=/:"$PWD/web" /socket=tcp:127.0.0.1:"$FCGI_PORT" &
pids+=($!)
cat > "$RUN_DIR/nginx.conf" <<CONF
worker_processes 1;
pid $RUN_DIR/nginx.pid;
error_log $RUN_DIR/nginx-error.log;
events { worker_connections 64; }
http {
    access_log off;
    client_body_buffer_size 1m;
    client_body_temp_path $RUN_DIR/body;
    fastcgi_temp_path $RUN_DIR/fastcgi;
    proxy_temp_path $RUN_DIR/proxy;
    uwsgi_temp_path $RUN_DIR/uwsgi;
    scgi_temp_path $RUN_DIR/scgi;
    server {
        listen 127.0.0.1:$WEB_PORT;
        root $PWD/web;
        location / {
            fastcgi_pass 127.0.0.1:$FCGI_PORT;
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
        }
    }
}
CONF
nginx -c "$RUN_DIR/nginx.conf" -g 'daemon off;' &
pids+=($!)
echo "Back end: http://127.0.0.1:$WEB_PORT/login/SysLogin.aspx"
wait
