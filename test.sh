#!/usr/bin/env bash
# Builds the program, starts it, runs the tests against it and stops what it started.
set -uo pipefail
ROOT=$(cd "$(dirname "$0")" && pwd)
cd "$ROOT"
dotnet build SylaLio.sln -nologo -v q || exit 1
trap '"$ROOT/stop.sh"' EXIT
"$ROOT/stop.sh"
"$ROOT/start.sh" || exit 1
dotnet test tests/Tests.csproj --no-build -nologo "$@"
