#!/bin/bash
# The test command: starts the site through start.sh, empties its database, and uses it over HTTP.
cd "$(dirname "$0")/.."
./start.sh >/dev/null || exit 1
trap 'kill $(cat obj/fastcgi.pid obj/nginx.pid)' EXIT
site=http://127.0.0.1:8080/Admin
pass=0; fail=0
check() { if eval "$2"; then pass=$((pass+1)); else fail=$((fail+1)); echo "FAIL: $1"; fi; }
sql() { mariadb -N decembre -e "$1"; }
ids() { curl -s $site | grep -o '>STK_[0-9]*<' | tr -d '<>' | xargs; }
sql "delete from MEMBRES; delete from PARAMS_STK"; rm -rf Users myAppLog

check "the list with no member shows no row" '[ -z "$(ids)" ]'
sql "insert into MEMBRES (ID, NOM, ACTIF) values ('STK_0001', 'Bernard', 1), ('STK_0002', 'Martin', 0)"
check "the list comes in descending NOM order" '[ "$(ids)" = "STK_0002 STK_0001" ]'
sql "rename table MEMBRES to MEMBRES_OFF"
check "MEMBRES unreachable: the list answers with no row" '[ "$(curl -s -o /dev/null -w %{http_code} $site)" = 200 ] && [ -z "$(ids)" ]'
check "MEMBRES unreachable: myAppLog gets the error" 'grep -q "localhost:.*MEMBRES" myAppLog'
sql "rename table MEMBRES_OFF to MEMBRES"

echo "$pass passed, $fail failed"
[ $fail = 0 ]
