#!/usr/bin/env bash
# Starts the program as ./start.sh does, runs the tests over HTTP (psql looks at the tables),
# then stops it. The tests empty the tables first.
cd "$(dirname "$0")"
./start.sh > /tmp/mf-start.log 2>&1 &
server=$!
trap 'kill $server; wait $server' EXIT
U=http://127.0.0.1:8080/src/MFDataFetcher.aspx
for i in $(seq 300); do curl -sf -o /dev/null $U && break; sleep 1; done
export PGPASSWORD=mf
J=$(mktemp) W= passed=0 failed=0
sql() { psql -qtA -h 127.0.0.1 -U mf -d mf -c "$1"; }
table() { sql "SELECT * FROM user_profile ORDER BY profile_id"; }
call() { curl -s -b $J -c $J -w "$W" $U --data-urlencode "TRANSTYPE=$1" --data-urlencode "$2"; }
logged() { cat App_Data/ErrorLog.txt 2>/dev/null | grep -c 'MFDataFetcher.aspx SaveProfile'; }
check() {
    if [ "$2" == "$3" ]; then passed=$((passed + 1)); echo "ok: $1"
    else failed=$((failed + 1)); printf 'FAILED: %s\n got: %s\n want: %s\n' "$1" "$2" "$3"; fi
}
sql "TRUNCATE scheme_master, user_profile RESTART IDENTITY;
INSERT INTO scheme_master VALUES
(1, 'A1', 1, 5000, 100000, 1, 1000, 'AMC1', 'RTA1', 'G', false, true, 'Y', 'Y', 'N', 'Growth', '3:00 PM', 1000, 'Y', 'N'),
(1, 'B2', 2, 500, 5000.50, 0.5, 99, 'AMC2', 'RTA2', 'D', true, false, 'N', 'Y', 'Y', 'Dividend', '', 100, 'N', 'Y'),
(2, 'C3', 1, 1, 1, 1, 1, 'AMC3', 'RTA3', 'G', false, false, 'Y', 'Y', 'Y', 'Growth', '', 1, 'Y', 'Y')"

W='[%{http_code}]'
check "empty replies: status 500 for any job unsigned, 200 for unknown or missing TRANSTYPE" "$(call SCH 'DATA=A1|1'; call SPROF 'DATA=-1#A#Y#A1'
    call SYSPROF 'DATA=A#A1'; call SEQ 'profid=1'; curl -s -o /dev/null -b $J -c $J "${U%src/*}stubs/SignIn.aspx?UserUniqueId=7&XPlazaGroupId=1"
    call XYZ 'DATA=A1|1'; curl -s -b $J -w "$W" $U -d 'DATA=A1|1'; table)" "[500][500][500][500][200][200]"
W=

check "SCH returns the scheme's twenty fields" "$(call SCH 'DATA=A1|1'; echo; call SCH 'DATA=B2|2')" \
"5000|100000|1|1000|AMC1|RTA1|G|No|Yes|Y|Y|N|Growth|15:00|P,R,SIP|False|1000|Y|N|True
500|5000.50|0.5|99|AMC2|RTA2|D|Yes|No|N|Y|Y|Dividend||P,R,SIP|False|100|N|Y|True"

check "SCH empty: other group, unknown scheme, no exchange" "$(call SCH 'DATA=C3|1'; call SCH 'DATA=Z9|1'; call SCH 'DATA=A1')" ""

check "SPROF saves a new profile, then changes it" "$(call SPROF 'DATA=-1#  growth #Y#A1|B2'; echo; table
    call SPROF 'DATA=1#INCOME#N#C3'; echo; table)" "User Profile saved successfully!
1|7|GROWTH|Y|N|<Schemes><Scheme>A1</Scheme><Scheme>B2</Scheme></Schemes>|
User Profile saved successfully!
1|7|INCOME|N|N|<Schemes><Scheme>C3</Scheme></Schemes>|"

check "SYSPROF saves a copy" "$(call SYSPROF 'DATA=my copy#D4|E5'; echo; sql 'SELECT * FROM user_profile WHERE profile_id = 2')" \
"User Profile saved successfully!
2|7|MY COPY|Y|Y|<Schemes><Scheme>D4</Scheme><Scheme>E5</Scheme></Schemes>|"

curl -s -G -b $J $U --data-urlencode TRANSTYPE=SEQ --data-urlencode 'profid=2|1'
check "SEQ stores the order" "$(sql 'SELECT profile_id, position FROM user_profile ORDER BY position')" "2|1
1|2"

sql "INSERT INTO user_profile (user_id, profile_name, default_flag, system_flag, schemes_xml) VALUES (8, 'OTHER', 'N', 'N', '<Schemes />')"
before=$(table) errors=$(logged)
check "profile errors: other user's id, unknown id, two-character flag, empty SEQ" "$(call SPROF 'DATA=3#X#N#A1'; echo
    call SPROF 'DATA=99#X#N#A1'; echo; call SPROF 'DATA=1#X#NN#A1'; call SEQ 'profid='; table; logged)" \
"Error while saving User Profile
Error while saving User Profile
Error while saving User Profile$before
$((errors + 1))"

echo "$passed passed, $failed failed"
[ $failed -eq 0 ]
