#!/usr/bin/env bash
# Builds the solution and runs every part's tests under Mono.
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build PayrollComponents.slnx
dotnet test PayrollComponents.slnx --no-build
