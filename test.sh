#!/bin/bash
# Builds every part and runs all tests under Mono; prints "N passed, N failed" and fails on a failure or on no test.
set -e
cd "$(dirname "$0")"
dotnet build Workforce.slnx -nologo -v:q
# The SQL Server stand-in's private PostgreSQL with the schema; WFM_DB_CONNECTION names it to the tests.
trap 'stubs/SqlServerStandIn/start-db.sh --stop' EXIT
db="$(stubs/SqlServerStandIn/start-db.sh 009_WorkforceLorlaTor/Schema/Workforce.sql 009_WorkforceLorlaTor/Schema/Routines.pg.sql)"
eval "$db"
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe"
mkdir -p TestResults
# The tests run under a home of their own: Mono keeps the current user's registry (where the login
# remembers its last user and group) in ~/.mono/registry, so the user's own stays as it was.
testhome="$PWD/TestResults/home"
mkdir -p "$testhome"
rm -f TestResults/*.xml
crashed=0
for dll in tests/*/bin/Debug/*.Tests.dll; do
    xml="TestResults/$(basename "$dll" .dll).xml"
    # Mono at times crashes or hangs (less often with one test at a time): a run that gave no results is made once more.
    for try in 1 2; do
        HOME="$testhome" timeout 120 mono "$runner" "$dll" -nologo -nocolor -parallel none -xml "$xml" || true
        [ -s "$xml" ] && break
        echo "no results from $dll (run $try)"
    done
    [ -s "$xml" ] || crashed=$((crashed + 1))
done
export crashed
python3 - <<'PY'
import glob, sys, xml.etree.ElementTree as ET
import os
passed, failed = 0, int(os.environ['crashed'])
for f in glob.glob('TestResults/*.xml'):
    for a in ET.parse(f).getroot().iter('assembly'):
        passed += int(a.get('passed', 0)); failed += int(a.get('failed', 0)) + int(a.get('errors', 0))
print(f"{passed} passed, {failed} failed")
sys.exit(1 if failed or passed == 0 else 0)
PY
