#!/usr/bin/env bash
# Build and test, one command: restores, builds the whole solution, runs tests/ with dotnet test,
# then the net48 WinForms tests under Mono inside xvfb-run. Exits non-zero on any failure.
set -euo pipefail
cd "$(dirname "$0")"
export DOTNET_CLI_TELEMETRY_OPTOUT=1 DOTNET_NOLOGO=1
dotnet restore ClientApps.sln
dotnet build ClientApps.sln --no-restore -c Debug
dotnet test tests/Tests.csproj --no-build -c Debug
if [ -d tests/WinForms ]; then
  dotnet build tests/WinForms -c Debug
  xvfb-run -a mono tests/WinForms/bin/Debug/net48/xunit.console.exe tests/WinForms/bin/Debug/net48/WinFormsTests.dll
fi
