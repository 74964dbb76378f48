#!/usr/bin/env bash
# Serves the site at http://127.0.0.1:8080/frmLogin.aspx: installs what it needs (Debian 12),
# starts MariaDB, builds src/Bin, and runs mono-fastcgi-server4 behind nginx.
#   bash run.sh start   serves until Ctrl+C; loads the schema when the database does not exist yet
#   bash run.sh test    loads a fresh schema, serves, runs the tests in tests/, stops what it started
set -eu
cd "$(dirname "$0")"
root=$(pwd)
site=$root/src
run=$(mktemp -d)
pids=""
trap 'kill $pids 2>/dev/null; wait; rm -rf "$run"' EXIT

if ! which mcs fastcgi-mono-server4 nginx mariadbd curl >/dev/null; then
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y --no-install-recommends mono-devel mono-fastcgi-server4 nginx-light mariadb-server curl
fi

if ! mariadb-admin ping >/dev/null 2>&1; then
  mkdir -p /run/mysqld && chown mysql:mysql /run/mysqld
  /usr/sbin/mariadbd --user=mysql >"$run/mariadb.log" 2>&1 &
  pids="$pids $!"
  until mariadb-admin ping >/dev/null 2>&1; do sleep 1; done
fi
if [ "${1:-start}" = test ] || ! mariadb -e 'USE labdb' 2>/dev/null; then
  mariadb <"$site/App_Data/schema.sql"
fi

dotnet build "$root/stubs/AjaxControlToolkit.csproj" -nologo -v q

(cd "$site" && exec fastcgi-mono-server4 /applications=/:"$site" /socket=tcp:127.0.0.1:9000) &
pids="$pids $!"
cat >"$run/nginx.conf" <<CONF
daemon off;
pid $run/nginx.pid;
error_log stderr;
events {}
http {
  access_log off;
  server {
    listen 127.0.0.1:8080;
    location / {
      fastcgi_pass 127.0.0.1:9000;
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME $site\$fastcgi_script_name;
    }
  }
}
CONF
nginx -c "$run/nginx.conf" &
pids="$pids $!"
until curl -sf -o /dev/null http://127.0.0.1:8080/frmLogin.aspx; do sleep 1; done
echo "Serving http://127.0.0.1:8080/frmLogin.aspx"

if [ "${1:-start}" = test ]; then
  dotnet test "$root/tests"
else
  wait
fi
