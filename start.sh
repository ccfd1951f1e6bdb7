#!/usr/bin/env bash
# Starts PostgreSQL, makes the mf role and database when missing, builds, and serves the
# application at http://127.0.0.1:8080/ (fastcgi-mono-server4 behind nginx) until stopped.
set -e
cd "$(dirname "$0")"
pg_lsclusters -h | grep -q '^15 *main .*online' || pg_ctlcluster 15 main start
q() { (cd / && su postgres -c "psql -qtAc \"$1\""); }
[ -n "$(q "SELECT 1 FROM pg_roles WHERE rolname = 'mf'")" ] || q "CREATE ROLE mf LOGIN PASSWORD 'mf'"
if [ -z "$(q "SELECT 1 FROM pg_database WHERE datname = 'mf'")" ]; then
    q "CREATE DATABASE mf OWNER mf"
    PGPASSWORD=mf psql -q -h 127.0.0.1 -U mf -d mf -f db/schema.sql
fi
dotnet build -nologo -v q
conf=/tmp/mf-nginx.conf
cat > $conf <<CONF
daemon off;
pid /tmp/mf-nginx.pid;
error_log stderr;
events {}
http {
    access_log off;
    server {
        listen 127.0.0.1:8080;
        root $PWD;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_pass 127.0.0.1:9000;
        }
    }
}
CONF
trap 'kill $(jobs -p) 2>/dev/null' EXIT INT TERM
fastcgi-mono-server4 /applications=/:"$PWD" /socket=tcp:127.0.0.1:9000 &
nginx -c $conf &
wait
