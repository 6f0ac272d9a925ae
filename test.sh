#!/usr/bin/env bash
# Builds everything and runs the tests under Mono, with what they need started by stubs/start.sh.
set -e
cd "$(dirname "$0")"
. stubs/start.sh
dotnet build BP_PCBA.slnx -nologo -v q
LD_PRELOAD=$SERIAL_PRELOAD mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" tests/bin/Debug/net48/Tests.dll
