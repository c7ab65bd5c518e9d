#!/usr/bin/env bash
# Serves this site through ASP.NET on Mono: fastcgi-mono-server4 behind nginx, both on 127.0.0.1.
# Usage: start.sh [port]   (default 8080; fastcgi-mono-server4 takes port+1). Build first:
# dotnet build examples/GalbeniaWebSite/GalbeniaWebSite.csproj. Stops both on Ctrl-C or TERM.
set -eu
site="$(cd "$(dirname "$0")" && pwd)"
port="${1:-8080}"
fcgi_port=$((port + 1))
run="$(mktemp -d)"
cat > "$run/nginx.conf" <<CONF
daemon off;
worker_processes 1;
pid $run/nginx.pid;
error_log $run/nginx-error.log;
events { worker_connections 64; }
http {
    access_log off;
    client_body_temp_path $run/body;
    fastcgi_temp_path $run/fastcgi;
    proxy_temp_path $run/proxy;
    server {
        listen 127.0.0.1:$port;
        root $site;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_param PATH_INFO "";
            fastcgi_pass 127.0.0.1:$fcgi_port;
        }
    }
}
CONF
cd "$site"
MONO_IOMAP=all fastcgi-mono-server4 /applications=/:"$site" /socket=tcp:127.0.0.1:$fcgi_port /loglevels=Standard > "$run/fastcgi.log" 2>&1 &
fcgi=$!
nginx -c "$run/nginx.conf" -p "$run" -e "$run/nginx-error.log" &
web=$!
trap 'kill $web $fcgi 2>/dev/null; wait; rm -rf "$run"' EXIT
trap 'exit 0' INT TERM
echo "http://127.0.0.1:$port/Default.gspx"
wait
