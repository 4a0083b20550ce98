#!/usr/bin/env bash
# Builds every project and runs the tests under Mono; the last line is "N passed, N failed".
set -uo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build Alritec.slnx -c Release -nologo -v q || exit 1
# The runner is put beside the tests, so that Application.StartupPath is the folder the
# program's settings files are copied to.
cp -n "${NUGET_PACKAGES:-$HOME/.nuget/packages}"/xunit.runner.console/2.9.3/tools/net48/* tests/bin/Release/
run() { if [ -z "${DISPLAY:-}" ] && command -v xvfb-run >/dev/null; then xvfb-run -a "$@"; else "$@"; fi; }
out=$(mktemp)
run mono tests/bin/Release/xunit.console.exe tests/bin/Release/Tests.dll -noshadow -parallel none "$@" 2>&1 | tee "$out"
total=$(grep -oE "Total: [0-9]+" "$out" | awk '{s+=$2} END {print s+0}')
failed=$(grep -oE "Failed: [0-9]+" "$out" | awk '{s+=$2} END {print s+0}')
errors=$(grep -oE "Errors: [0-9]+" "$out" | awk '{s+=$2} END {print s+0}')
skipped=$(grep -oE "Skipped: [0-9]+" "$out" | awk '{s+=$2} END {print s+0}')
rm -f "$out"
failed=$((failed + errors))
echo "$((total - failed - skipped)) passed, $failed failed"
[ "$failed" -eq 0 ] && [ "$total" -gt 0 ]
