#!/usr/bin/env bash
# Builds the program, its stand-ins and the tests, then runs the tests with Mono under Xvfb.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build stubs/SqlServer/SqlServer.csproj -nologo -v q
dotnet build tests/Torlevik.Tests/Torlevik.Tests.csproj -nologo -v q
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
xvfb-run -a mono "$runner" tests/Torlevik.Tests/bin/Debug/net48/Torlevik.Tests.dll -noshadow "$@"
