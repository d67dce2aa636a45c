#!/bin/bash
# Starts the program: builds it, starts the SQL Server stand-in's database (the schema is loaded on
# the first start only) and the stand-ins of the outside hosts, and runs the program under Mono.
# Needs a display (e.g. xvfb-run -a ./run.sh).
set -e
cd "$(dirname "$0")"
dotnet build 012_WorkforceManagement/WorkforceManagement.csproj -nologo -v:q
export WFM_DB_NAME="${WFM_DB_NAME:-workforce_program}"
# The Solvevio point of sale's database beside the program's, on the same server (its tables loaded on
# the first start only).
WFM_DB_NAME=solvevio stubs/SqlServerStandIn/start-db.sh --keep stubs/SolvevioPos/Solvevio.sql stubs/SolvevioPos/Solvevio.pg.sql >/dev/null
eval "$(stubs/SqlServerStandIn/start-db.sh --keep 009_WorkforceLorlaTor/Schema/Workforce.sql 009_WorkforceLorlaTor/Schema/Routines.pg.sql)"
export MONO_IOMAP=all
# The folder that the installer makes for the program's connection file (ApplicationData under Mono).
mkdir -p "${XDG_CONFIG_HOME:-$HOME/.config}/Vendor Co/Workforce"
# Solvevio's data link file (ApplicationData\Contoso\Solvevio.udl), which names its database to the
# program's Solvevio classes; its third line is the connection.
mkdir -p "${XDG_CONFIG_HOME:-$HOME/.config}/Contoso"
server="$(sed -E 's/.*Host=([^;]*);Port=([^;]*).*/\1:\2/' <<<"$WFM_DB_CONNECTION")"
printf '[oledb]\n; Everything after this line is an OLE DB initstring\nProvider=SQLOLEDB.1;Persist Security Info=False;User ID=postgres;Database=solvevio;Server=%s\n' \
    "$server" >"${XDG_CONFIG_HOME:-$HOME/.config}/Contoso/Solvevio.udl"
# The stand-ins of the outside hosts, their received mail, SMS, uploads, device and calendar kept under
# WFM_RUN_DIR (default .run/ here); the settings file beside the program points the program at them
# (the roster upload is put together in RosterURLDomain, under WFM_RUN_DIR, before it is sent).
run="${WFM_RUN_DIR:-$PWD/.run}"
mkdir -p "$run"
pids=()
start() { # start VAR command...: runs a stand-in, reads its READY line into VAR
    local var="$1"; shift
    exec {fd}< <("$@")
    pids+=($!)
    read -r _ "$var" _ <&$fd
}
trap 'kill "${pids[@]}" 2>/dev/null' EXIT
start registration python3 stubs/RegistrationServer/registration.py --port 0
start smtp python3 stubs/SmtpSink/smtp_sink.py --port 0 --dir "$run/mail"
start zen python3 stubs/ZenServices/zen_services.py --port 0 --dir "$run/zen"
start upload python3 stubs/RosterUploadServer/roster_upload.py --port 0 --dir "$run/upload"
start xero python3 stubs/XeroApiServer/xero_api.py --port 0
export XERO_API_URL="$xero"
export HWDEV_STATE_FILE="${HWDEV_STATE_FILE:-$run/hwdev-state.txt}"
export GOOGLE_CALENDAR_DIR="${GOOGLE_CALENDAR_DIR:-$run/google-calendar}"
cat > 012_WorkforceManagement/bin/Debug/WorkforceManagement.ini <<INI
SMTPServer=${smtp%:*}
SMTPPort=${smtp##*:}
Zen.Sms.Url=$zen/sms
Zen.Upload.Url=$zen/upload
RosterUploadURL=$upload
RosterURLDomain=$run/rosterWebUpload
[Registration]
Url=$registration
INI
mono 012_WorkforceManagement/bin/Debug/WorkforceManagement.exe "$@"
