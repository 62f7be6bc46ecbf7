#!/usr/bin/env bash
# Builds, starts the API and label printer stand-ins in the background, and the device stand-in in
# the foreground; stops the background ones when the device quits.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build belvitor.garrono.mobile.sln -v quiet -nologo

dotnet stubs/Api/bin/Debug/net10.0/Api.dll &
api=$!
dotnet stubs/ZebraPrinter/bin/Debug/net10.0/ZebraPrinter.dll --port 9100 --labels labels.zpl "$@" &
printer=$!
trap 'kill "$api" "$printer" 2>/dev/null || true' EXIT

sleep 2
dotnet stubs/Device/bin/Debug/net10.0/Device.dll
