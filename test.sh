#!/usr/bin/env bash
# Build and test, on a clean checkout: installs the storage emulator (azurite, pinned in
# package.json) and starts it on loopback, builds every project, runs the tests (they start the
# API stand-in themselves, on loopback), then stops the emulator.
set -euo pipefail
cd "$(dirname "$0")"
npm ci --no-audit --no-fund --loglevel=error
data=$(mktemp -d)
node_modules/.bin/azurite-blob --blobHost 127.0.0.1 --blobPort 10000 --location "$data" --silent --skipApiVersionCheck &
azurite=$!
# azurite says it has closed but may keep running: give it five seconds, then end it.
stop() { set +e; kill $azurite 2>/dev/null; for _ in $(seq 50); do kill -0 $azurite 2>/dev/null || break; sleep 0.1; done; kill -9 $azurite 2>/dev/null; rm -rf "$data"; true; }
trap stop EXIT
dotnet build PridaRex.slnx -v q -nologo
log=$(mktemp)
status=0
dotnet test tests/PridaRex.Tests --no-build -nologo -v q --logger "console;verbosity=normal" 2>&1 | tee "$log" || status=$?
passed=$(grep -oP '^\s+Passed:\s+\K\d+' "$log" || echo 0)
failed=$(grep -oP '^\s+Failed:\s+\K\d+' "$log" || echo 0)
echo "$passed passed, $failed failed"
exit $status
