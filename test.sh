#!/usr/bin/env bash
# Build and test, one command: restores, builds the whole solution, runs tests/ with dotnet test,
# then the net48 WinForms tests under Mono inside xvfb-run. Exits non-zero on any failure.
set -euo pipefail
cd "$(dirname "$0")"
export DOTNET_CLI_TELEMETRY_OPTOUT=1 DOTNET_NOLOGO=1
dotnet restore ClientApps.sln
dotnet build ClientApps.sln --no-restore -c Debug
log=$(mktemp)
# Picture Smart (021) draws with libgdiplus, which crashes a process that has OpenCV's native library (008, 016) loaded:
# its tests run in a process of their own, under Xvfb since an AI label captures the screen.
dotnet test tests/Tests.csproj --no-build -c Debug --filter "FullyQualifiedName!~Part_021_" | tee "$log"
xvfb-run -a dotnet test tests/Tests.csproj --no-build -c Debug --filter "FullyQualifiedName~Part_021_" | tee -a "$log"
packages=$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')
xvfb-run -a mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" tests/WinForms/bin/Debug/net48/WinFormsTests.dll | tee -a "$log"
# One closing line for both runners.
awk '/Passed!|Failed!/ { for (i = 1; i <= NF; i++) { if ($i == "Failed:") f += $(i+1); if ($i == "Passed:") p += $(i+1) } }
     /Total: .*Errors:/ { gsub(",", ""); for (i = 1; i <= NF; i++) { if ($i == "Total:") t = $(i+1); if ($i == "Errors:" || $i == "Failed:" || $i == "Skipped:") { t -= $(i+1); if ($i != "Skipped:") f += $(i+1) } } p += t }
     END { printf "%d passed, %d failed\n", p, f }' "$log"
rm -f "$log"
