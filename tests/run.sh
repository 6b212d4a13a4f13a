#!/usr/bin/env bash
# Builds the program, the stand-ins and the tests, and runs the tests under Xvfb with the cable's
# pty fix preloaded.
set -e
cd "$(dirname "$0")/.."
dotnet build tests -nologo -v q
export LD_PRELOAD=$PWD/stubs/Radio/bin/Debug/net48/ptyfix.so
xvfb-run -a mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" tests/bin/Debug/net48/SYNOVEX.Tests.dll
