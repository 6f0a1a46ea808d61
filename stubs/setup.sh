#!/usr/bin/env bash
# One-time host setup for the stand-ins (safe to run again): the VNG stand-in's certificate, trusted by Mono, and the
# PolicyAgent registry key that every Windows host has.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
"$here/vng/make-cert.sh" >/dev/null
"$here/registry-setup.sh" >/dev/null
