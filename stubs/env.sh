# Environment for running vApp2 off Windows with the stand-ins of stubs/; sourced by test.sh and the start scripts.
# stubs/bin (rasdial.exe, sc, shutdown.exe) goes first on PATH; the client's ServiceController stand-in runs the
# service named by VAPP2_SERVICE_EXE; the stand-ins keep their state under VAPP2_STUB_DIR.
vapp2_root=$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)
export MONO_IOMAP=all
export PATH="$vapp2_root/stubs/bin:$PATH"
export VAPP2_STUB_DIR="${VAPP2_STUB_DIR:-$HOME/.vapp2-stubs}"
export VAPP2_SERVICE_EXE="${VAPP2_SERVICE_EXE:-$vapp2_root/002_vApp2/bin/Debug/net48/vApp2Service.exe}"
