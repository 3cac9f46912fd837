#!/usr/bin/env bash
# Builds the program and its tests, starts the stand-ins (stubs/) and runs the tests under Xvfb.
set -e
top=$(cd "$(dirname "$0")/.." && pwd)
dotnet build "$top/tests" -nologo -v q
bash "$top/stubs/sqlserver/start.sh"
bash "$top/stubs/smtp/start.sh"
packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
xvfb-run -a mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
  "$top/tests/bin/Debug/net48/FileInspection.Tests.dll" -noshadow
