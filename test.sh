#!/usr/bin/env bash
# Builds the solution, starts the stand-ins the tests need, and runs every part's tests under Mono.
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build PayrollComponents.slnx
PAIE_DB_CONNECTION="$(bash stubs/paie-db.sh start)"
export PAIE_DB_CONNECTION
trap 'bash stubs/paie-db.sh stop' EXIT
dotnet test PayrollComponents.slnx --no-build
