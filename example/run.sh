#!/usr/bin/env bash
# Starts the example under Mono with what it needs from stubs/ (MariaDB, Xvfb, the virtual serial cable),
# as a user of the test tool: the save dialog gets a path and each message box an OK. What the example
# sent to the cable is read at the board's end and shown at the end, from /tmp/bp-example/cable.bin.
set -e
trap 'kill $(jobs -p) 2>/dev/null' EXIT
cd "$(dirname "$0")/.."
. stubs/start.sh
dotnet build example/Example.csproj -nologo -v q >/dev/null
mysql ch_data -e "INSERT INTO software_version (name, ver) VALUES ('BP_PCBA_TEST', '1.1')"
rm -rf /tmp/bp-example && mkdir -p /tmp/bp-example && cd /tmp/bp-example
cat "$CABLE_BOARD" >cable.bin &
(w=$(xdotool search --sync --name Excel); sleep 1
 xdotool key --window $w ctrl+a
 xdotool type --window $w /tmp/bp-example/results.csv
 xdotool key --window $w Return
 while sleep 1; do for b in $(xdotool search --onlyvisible --name '^OK$'); do xdotool key --window $b Return; done; done) 2>/dev/null &
LD_PRELOAD=$SERIAL_PRELOAD mono "$OLDPWD/example/bin/Debug/net48/Example.exe" "$CABLE_PC" "${1:-B20261215}" "${2:-P0001}" "${3:-1.0}" 2>/dev/null
echo "CSV:"; cat results.csv
echo "At the cable's other end:"; od -An -tx1 cable.bin
