#!/usr/bin/env bash
# Starts one program as a user would, with the stand-ins of stubs/ in place, under Mono (and Xvfb
# when there is no display):
#   stubs/start.sh fpserver [-systray]   FP Server (fp_exec.exe stand-in beside it)
#   stubs/start.sh config                OPOS Bridge configuration
#   stubs/start.sh example [device]      the bridge's example host (device: normeviofp)
# The seed (OPOS registry, POS for .NET settings and configuration file) is copied once into
# $OPOS_SUITE_HOME (default ~/.opos-suite); Mono keeps the registry there (MONO_REGISTRY_PATH,
# unless it is set already).
set -e
root=$(cd "$(dirname "$0")/.." && pwd)
home=${OPOS_SUITE_HOME:-$HOME/.opos-suite}
if [ ! -d "$home/registry" ]; then
  mkdir -p "$home/logs"
  cp -r "$root/stubs/seed/registry" "$home/"
  cp "$root/stubs/seed/posfornet.xml" "$home/"
  touch "$home/logs/posfornet.log"
  sed -i "s|@HOME@|$home|" "$home"/registry/LocalMachine/software/posfor.net/values.xml "$home"/registry/LocalMachine/software/posfor.net/logging/values.xml
fi
export MONO_REGISTRY_PATH=${MONO_REGISTRY_PATH:-$home/registry} MONO_IOMAP=all
dotnet build "$root/OPOS_Suite.slnx" -c Release -nologo -v q -clp:NoSummary
# With a display the window shows there, else on a virtual one.
run() { if [ -n "${DISPLAY:-}" ]; then "$@"; else xvfb-run -a "$@"; fi; }
prog=$1
shift || true
case "$prog" in
  fpserver)
    cd "$root/001_FPServer/bin/Release/net48"
    cp "$root"/stubs/fp_exec/bin/Release/net48/fp_exec.exe "$root"/stubs/fp_exec/bin/Release/net48/fp_exec.ini .
    chmod +x fp_exec.exe
    run mono FP_Server.exe "$@" ;;
  config)
    cd "$root/003_OPOSbridgeConfig/bin/Release/net48"
    run mono OPOSbridge_Config.exe "$@" ;;
  example)
    cd "$root/002_Normevio/example/bin/Release/net48"
    exec mono OPOSBridgeExample.exe "${@:-normeviofp}" ;;
  *)
    echo "usage: stubs/start.sh fpserver [-systray] | config | example [device]" >&2
    exit 2 ;;
esac
