#!/usr/bin/env bash
# Builds everything and runs all tests under Mono, in Xvfb.
set -euo pipefail
cd "$(dirname "$0")"
. stubs/env.sh
dotnet build vApp2.slnx -nologo
stubs/setup.sh
xvfb-run -a dotnet test vApp2.slnx --no-build -nologo
