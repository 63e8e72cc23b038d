#!/usr/bin/env bash
# Builds the program if needed and starts the window. REMOVABLE_DRIVES (':'-separated folders)
# names the folders that play U disks; without a display it runs under xvfb-run.
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
out=OBMEVAN.Access/bin/Debug
if [ ! -f "$out/OBMEVAN.Access.exe" ]; then
  dotnet build OBMEVAN.Access/OBMEVAN.Access.csproj -nologo -v q
fi
if [ ! -f "$out/libplcommpro.so" ]; then
  gcc -shared -fPIC -O2 -o "$out/libplcommpro.so" stubs/plcommpro/plcommpro.c
fi
if [ -n "${DISPLAY:-}" ]; then
  exec mono "$out/OBMEVAN.Access.exe"
else
  exec xvfb-run -a mono "$out/OBMEVAN.Access.exe"
fi
