#!/bin/bash
# Hosts the web service on 127.0.0.1:PORT with Mono's FastCGI ASP.NET server behind nginx.
# Usage: 002_WebService/host.sh PORT [SITE_DIR]   (build first: dotnet build 002_WebService/WebService.csproj)
set -e
PORT=${1:-8080}
SITE=$(cd "${2:-$(dirname "$0")/site}" && pwd)
FCGI=$((PORT + 1))
RUN=$(mktemp -d)
[ -f "$SITE/App_Data/service.db" ] || [ ! -f "$SITE/App_Data/schema.sql" ] || sqlite3 "$SITE/App_Data/service.db" < "$SITE/App_Data/schema.sql"
cat > "$RUN/nginx.conf" <<CONF
daemon off;
pid $RUN/nginx.pid;
error_log $RUN/error.log;
events { worker_connections 64; }
http {
  access_log off;
  client_body_temp_path $RUN; proxy_temp_path $RUN; fastcgi_temp_path $RUN; uwsgi_temp_path $RUN; scgi_temp_path $RUN;
  server {
    listen 127.0.0.1:$PORT;
    root $SITE;
    location / {
      fastcgi_pass 127.0.0.1:$FCGI;
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
    }
  }
}
CONF
fastcgi-mono-server4 /applications=/:"$SITE"/ /socket=tcp:127.0.0.1:$FCGI > "$RUN/fastcgi.log" 2>&1 &
FPID=$!
trap 'kill $FPID 2>/dev/null' EXIT
nginx -c "$RUN/nginx.conf"
