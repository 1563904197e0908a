#!/bin/sh
# The start command: installs what is missing, starts MariaDB and the database, builds,
# and serves the site on http://127.0.0.1:8080/ (fastcgi-mono-server4 behind nginx).
set -e
cd "$(dirname "$0")"
pkgs="mono-devel libmono-microsoft-web-infrastructure1.0-cil mono-fastcgi-server4 nginx-light mariadb-server curl"
dpkg -s $pkgs >/dev/null 2>&1 || { apt-get update -qq; DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $pkgs; }
service mariadb start
mariadb -e "create database if not exists decembre; create user if not exists decembre@localhost identified by 'decembre'; grant all on decembre.* to decembre@localhost"
mariadb decembre < db/schema.sql
dotnet build -nologo -v q Decembre.csproj
for p in obj/*.pid; do kill $(cat $p 2>/dev/null) 2>/dev/null || true; rm -f $p; done
fastcgi-mono-server4 /applications=/:"$PWD" /socket=tcp:127.0.0.1:9000 >obj/fastcgi.log 2>&1 &
echo $! > obj/fastcgi.pid
nginx -p "$PWD" -c nginx.conf
curl -sf -o /dev/null --retry 60 --retry-connrefused --retry-delay 1 http://127.0.0.1:8080/Admin
echo "Serving on http://127.0.0.1:8080/"
