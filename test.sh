#!/usr/bin/env bash
# Builds every part and runs all tests under Mono (with a virtual display for the window's tests).
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build OBMEVAN.slnx -nologo -v q
if [ -f stubs/plcommpro/plcommpro.c ]; then
  for dir in */bin/Debug; do
    gcc -shared -fPIC -O2 -o "$dir/libplcommpro.so" stubs/plcommpro/plcommpro.c
  done
fi
runner="$HOME/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
log=$(mktemp)
status=0
xvfb-run -a mono "$runner" Tests/bin/Debug/OBMEVAN.Tests.dll "$@" 2>&1 | tee "$log" || status=$?
# One plain closing line: "N passed, N failed".
sed -n 's/.*Total: \([0-9]*\), Errors: \([0-9]*\), Failed: \([0-9]*\), Skipped: \([0-9]*\).*/\1 \2 \3 \4/p' "$log" |
  awk '{ printf "%d passed, %d failed, %d skipped\n", $1 - $2 - $3 - $4, $2 + $3, $4 }'
rm -f "$log"
exit "$status"
