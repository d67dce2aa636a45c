#!/bin/bash
# Starts the program: builds it, starts the SQL Server stand-in's database (the schema is loaded on
# the first start only) and the registration server stand-in, and runs the program under Mono.
# Needs a display (e.g. xvfb-run -a ./run.sh).
set -e
cd "$(dirname "$0")"
dotnet build 012_WorkforceManagement/WorkforceManagement.csproj -nologo -v:q
export WFM_DB_NAME="${WFM_DB_NAME:-workforce_program}"
eval "$(stubs/SqlServerStandIn/start-db.sh --keep 009_WorkforceLorlaTor/Schema/Workforce.sql 009_WorkforceLorlaTor/Schema/Routines.pg.sql)"
export MONO_IOMAP=all
# The folder that the installer makes for the program's connection file (ApplicationData under Mono).
mkdir -p "${XDG_CONFIG_HOME:-$HOME/.config}/Vendor Co/Workforce"
# The settings file beside the program points the Registration screen at the stand-in.
exec 3< <(python3 stubs/RegistrationServer/registration.py --port 0)
read -r ready url <&3
trap 'kill $! 2>/dev/null' EXIT
printf '[Registration]\nUrl=%s\n' "$url" > 012_WorkforceManagement/bin/Debug/WorkforceManagement.ini
mono 012_WorkforceManagement/bin/Debug/WorkforceManagement.exe "$@"
