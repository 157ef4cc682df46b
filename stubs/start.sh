#!/bin/sh
# Starts the console stand-in (stubs/mmc) on the snap-in, with the Windows API and OPD driver
# stand-ins: builds what is missing, installs the OPD stand-in into a fresh spooler store and
# registry, and runs under Mono (under Xvfb where there is no display).
set -e
root=$(cd "$(dirname "$0")/.." && pwd)
make -s -C "$root/stubs"
dotnet build -nologo -v q "$root/src/OPD_snapin.csproj"
out=$root/src/bin/Debug/net48
state=$(mktemp -d)
export WINAPI_STORE="$state/spooler.txt" MONO_REGISTRY_PATH="$state/registry" MONO_IOMAP=all
sh "$root/stubs/opd/install.sh"
if [ -n "$DISPLAY" ]; then
    exec mono "$out/Microsoft.ManagementConsole.exe" "$out/OPD_snapin.dll"
fi
exec xvfb-run -a mono "$out/Microsoft.ManagementConsole.exe" "$out/OPD_snapin.dll"
