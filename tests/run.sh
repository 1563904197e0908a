#!/bin/bash
# The test command: starts the site through start.sh, empties its database, and uses it over HTTP.
cd "$(dirname "$0")/.."
./start.sh >/dev/null || exit 1
trap 'kill $(cat obj/fastcgi.pid obj/nginx.pid)' EXIT
site=http://127.0.0.1:8080/Admin
pass=0; fail=0
ok() { if [ $? = 0 ]; then pass=$((pass+1)); else fail=$((fail+1)); echo "FAIL: $1"; fi; }
sql() { mariadb -N decembre -e "$1"; }
photo() { sql "select PHOTOS from MEMBRES where ID='$1'"; }
form() { curl -s -b obj/jar -c obj/jar -o obj/page -w %{http_code} --data "$1" $site/$2; }
ids() { curl -s $site | grep -o '>STK_[0-9]*<' | tr -d '<>' | xargs; }
sql "delete from MEMBRES; delete from PARAMS_STK"; rm -rf Users myAppLog

[ -z "$(ids)" ]; ok "the list with no member shows no row"
sql "insert into MEMBRES (ID, NOM, ACTIF) values ('STK_0001', 'Bernard', 1), ('STK_0002', 'Martin', 0)"
[ "$(ids)" = "STK_0002 STK_0001" ]; ok "the list comes in descending NOM order"
sql "rename table MEMBRES to MEMBRES_OFF"
[ "$(curl -s -o /dev/null -w %{http_code} $site)" = 200 ] && [ -z "$(ids)" ]; ok "MEMBRES unreachable: no row"
grep -q "localhost:.*MEMBRES" myAppLog; ok "MEMBRES unreachable: myAppLog gets the error"
sql "rename table MEMBRES_OFF to MEMBRES; delete from MEMBRES"; rm myAppLog

printf PNGDATA > obj/photo.png; curl -s -b obj/jar -c obj/jar -F file=@obj/photo.png -o /dev/null $site/Importer
p=/Users/STK_0001/Images/STK_0001_curpro.png
[ $(form "NOM=Durand&ACTIF=true&ADRESSE=Lyon" Create) = 302 ] && [ "$(photo STK_0001)" = $p ] && [ "$(curl -s 127.0.0.1:8080$p)" = PNGDATA ] && [ "$(ids)" = STK_0001 ]
ok "a member created with an uploaded photo"
[ $(form NOM=Sans Create) = 302 ] && [ -z "$(photo STK_0002)" ] && [ "$(ids)" = "STK_0002 STK_0001" ]; ok "a member created without upload gets the PHOTOS default"
long=NOM_$(printf %060d 0)
[ $(form NOM=$long Create) = 200 ] && grep -q $long obj/page && grep -q "localhost:.*NOM" myAppLog; ok "a NOM too long brings the form back"
form NOM=Apres Create >/dev/null; [ "$(ids)" = "STK_0002 STK_0001 STK_0004" ]; ok "a failed insert uses up its number"
sql "update PARAMS_STK set STK_MEMBRE='STK_9999'"; form NOM=Dix Create >/dev/null
[[ "$(ids)" = *STK_10000* ]]; ok "STK_9999 is followed by STK_10000"

curl -s $site/Edit/STK_0001 | grep -q 'value="Lyon"' && [ $(form "ID=STK_0001&NOM=Dupont&PRENOM=Eve&ACTIF=false" Edit) = 302 ] && [ "$(sql "select NOM, PRENOM, ACTIF, PHOTOS from MEMBRES where ID='STK_0001'")" = "Dupont	Eve	0	$p" ] && curl -s $site | grep -q '>STK_0001</a></td><td>Dupont</td><td>Eve</td><td>.*False'
ok "a member edited through the form"
before=$(sql "select * from MEMBRES")
[ $(form "ID=STK_0003&NOM=Personne" Edit) = 200 ] && grep -q Personne obj/page && [ "$(sql "select * from MEMBRES")" = "$before" ]; ok "an unknown ID brings the form back"

echo "$pass passed, $fail failed"
[ $fail = 0 ]
