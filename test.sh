#!/usr/bin/env bash
# Builds the solution, starts the stand-ins the tests need, and runs every part's tests under Mono
# and Xvfb.
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build PayrollComponents.slnx
work="$(mktemp -d)"
platform_port="${SEE_PLATFORM_PORT:-55480}"
PAIE_DB_CONNECTION="$(bash stubs/paie-db.sh start)"
mono stubs/SeePlatform/bin/Debug/net48/SeePlatform.exe "$platform_port" tests/data/platform.json > "$work/platform.log" 2>&1 &
platform_pid=$!
trap 'kill $platform_pid 2>/dev/null; bash stubs/paie-db.sh stop; rm -rf "$work"' EXIT
for _ in $(seq 300); do grep -q listening "$work/platform.log" && break; sleep 0.2; done
export PAIE_DB_CONNECTION
export SEECONNECTOR_URL_PREPROD="http://127.0.0.1:$platform_port/rest/"
export SEECONNECTOR_ERRORS_URL="http://127.0.0.1:$platform_port/seeconnector/SEEErrors.xml"
# CompanyManager keeps the company configurations under the local application data folder.
export XDG_DATA_HOME="$work/data"
xvfb-run -a dotnet test PayrollComponents.slnx --no-build | tee "$work/test.log"
# The runner's summary as a plain "N passed, N failed" line.
sed -n 's/.*Failed: *\([0-9]*\), Passed: *\([0-9]*\).*/\2 passed, \1 failed/p' "$work/test.log"
