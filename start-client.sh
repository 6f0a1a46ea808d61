#!/usr/bin/env bash
# Starts the client (vApp2.exe) under Mono with the stand-ins of stubs/, in Xvfb when there is no display. The VNG
# stand-in is started beside it (config: VAPP2_VNG_CONFIG, default stubs/vng/vng.json) unless port 5061 is in use.
set -euo pipefail
cd "$(dirname "$0")"
. stubs/env.sh
dotnet build vApp2.slnx -nologo -v q
stubs/setup.sh
mkdir -p "$VAPP2_STUB_DIR"
if ! (exec 3<>/dev/tcp/127.0.0.1/5061) 2>/dev/null; then
  python3 stubs/vng/vng.py --config "${VAPP2_VNG_CONFIG:-stubs/vng/vng.json}" > "$VAPP2_STUB_DIR/vng.log" 2>&1 &
  trap 'kill $! 2>/dev/null' EXIT
fi
cd 001_vApp2/bin/Debug/net48
if [ -n "${DISPLAY:-}" ]; then mono vApp2.exe; else xvfb-run -a mono vApp2.exe; fi
