#!/usr/bin/env bash
# Builds everything and runs every test (net48 tests under Mono, windows under Xvfb).
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build Enterprise.sln
xvfb-run -a dotnet test Enterprise.sln --no-build
