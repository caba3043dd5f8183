#!/usr/bin/env bash
# Builds the solution and runs the tests; on Linux the net48 tests run under Mono.
set -euo pipefail
cd "$(dirname "$0")"
if ! command -v mono >/dev/null; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y mono-complete
fi
dotnet build TeachDesktop.sln
dotnet test TeachDesktop.sln --no-build
