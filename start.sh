#!/usr/bin/env bash
# Start: builds, starts the API stand-in on 127.0.0.1:5080, then the app on the phone stand-in,
# which reads commands from standard input (type "help" for the list) and prints the screen.
# The emulator for blob uploads is started apart: see README.md.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build PridaRex.slnx -v q -nologo > /tmp/pridarex-build.log || { cat /tmp/pridarex-build.log; exit 1; }
# The phone's settings and the API stand-in's state are kept side by side; delete both to start over.
export PLUGIN_SETTINGS_FILE=${PLUGIN_SETTINGS_FILE:-${XDG_DATA_HOME:-$HOME/.local/share}/Plugin.Settings/settings.json}
mkdir -p "$(dirname "$PLUGIN_SETTINGS_FILE")"
dotnet stubs/Api/bin/Debug/net10.0/Api.dll --state "$(dirname "$PLUGIN_SETTINGS_FILE")/api-state.json" > /tmp/pridarex-api.log 2>&1 &
api=$!
trap 'kill $api 2>/dev/null || true' EXIT
for _ in $(seq 50); do curl -sf http://127.0.0.1:5080/ > /dev/null && break; sleep 0.2; done
LANG=${PHONE_LANG:-es_MX.UTF-8} dotnet stubs/Phone/bin/Debug/net10.0/Phone.dll
