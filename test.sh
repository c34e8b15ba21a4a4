#!/usr/bin/env bash
# Build and test, on a clean checkout: installs the storage emulator (azurite, pinned in
# package.json) and starts it on loopback, builds every project, runs the tests (they start the
# API stand-in themselves, on loopback), then stops the emulator.
set -euo pipefail
cd "$(dirname "$0")"
npm ci --no-audit --no-fund --loglevel=error
data=$(mktemp -d)
npx azurite-blob --blobHost 127.0.0.1 --blobPort 10000 --location "$data" --silent --skipApiVersionCheck &
azurite=$!
trap 'kill $azurite 2>/dev/null || true; rm -rf "$data"' EXIT
dotnet build PridaRex.slnx -v q -nologo
dotnet test tests/PridaRex.Tests --no-build -nologo -v q --logger "console;verbosity=normal"
