#!/bin/sh
# Stand-in for the OPD driver's installer: writes a fresh spooler store (see ../winapi/store.h) at
# the path given (default: $WINAPI_STORE) with the OPD drivers for "Windows x64" and "Windows NT x86",
# one per PDL, whose driver path lies beside dctdrv05.exe and is written with backslashes as on
# Windows; a plain driver with two queues to convert; and the discovery settings' registry key in
# Mono's registry ($MONO_REGISTRY_PATH, else the machine's).
set -e
store=${1:-$WINAPI_STORE}
[ -n "$store" ] || { echo "usage: install.sh <store file>" >&2; exit 2; }
dir=$(cd "$(dirname "$0")" && pwd | tr / '\\')
{
    printf 'architecture\tWindows x64\n'
    for env in "Windows x64" "Windows NT x86"; do
        for pdl in PCL5 PCLXL PS; do
            printf 'driver\tOPD %s\t%s\t%s\\opddrv.dll\n' "$pdl" "$env" "$dir"
        done
    done
    printf 'driver\tGeneric / Text Only\tWindows x64\tC:\\Windows\\System32\\spool\\drivers\\x64\\3\\unidrv.dll\n'
    printf 'port\tIP_192.0.2.10\t192.0.2.10\n'
    printf 'port\tIP_192.0.2.30\t192.0.2.30\n'
    printf 'queue\tOffice Laser\tOfficeLaser\tIP_192.0.2.10\tGeneric / Text Only\tFloor 1, Office\t0x2008\n'
    printf 'queue\tFront Desk\t\tIP_192.0.2.30\tGeneric / Text Only\tFront Desk\t0x0\n'
} > "$store"
mkdir -p "${MONO_REGISTRY_PATH:-/etc/mono/registry}/LocalMachine/software/opd/discovery"
