#!/usr/bin/env bash
# Starts the helper service (vApp2Service.exe) under mono-service, with the lock file that the client's
# ServiceController stand-in looks at; stop it with: kill $(cat "$VAPP2_STUB_DIR/vApp2Service.lock").
set -euo pipefail
cd "$(dirname "$0")"
. stubs/env.sh
dotnet build 002_vApp2/vApp2Service.csproj -nologo -v q
stubs/setup.sh
mkdir -p "$VAPP2_STUB_DIR"
cd 002_vApp2/bin/Debug/net48
mono-service -l:"$VAPP2_STUB_DIR/vApp2Service.lock" -d:"$PWD" vApp2Service.exe
