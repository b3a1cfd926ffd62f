#!/usr/bin/env bash
# Builds the program and the radio stand-in, starts the stand-in with its memory image in
# IMAGE-FILE (default radio.img; saved after each write), prints the port to choose under
# "Port...", and runs the program, under xvfb-run when there is no display.
# Usage: ./run-with-radio.sh [IMAGE-FILE [MODEL]]
set -euo pipefail
cd "$(dirname "$0")"
gcc -shared -fPIC -o stubs/modemlines.so stubs/modemlines.c -ldl
dotnet build CPS_NoneDisplay.csproj -nologo -v q
dotnet build stubs/RadioStub -nologo -v q
export LD_PRELOAD=$PWD/stubs/modemlines.so
portfile=$(mktemp)
mono stubs/RadioStub/bin/Debug/net48/RadioStub.exe "${1:-radio.img}" ${2:+"$2"} > "$portfile" &
radio=$!
trap 'kill $radio; rm -f "$portfile"' EXIT
while [ ! -s "$portfile" ]; do sleep 0.2; done
echo "The radio stand-in is on $(cat "$portfile"): choose it under Port..."
if [ -n "${DISPLAY:-}" ]; then
    mono bin/Debug/net48/CPS_NoneDisplay.exe
else
    xvfb-run -a mono bin/Debug/net48/CPS_NoneDisplay.exe
fi
