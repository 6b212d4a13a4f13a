#!/usr/bin/env bash
# Starts the program with the stand-ins of stubs/: the USB cable, a socat pty pair whose
# /dev/ttyUSB0 end the port dialog lists, and the radio stand-in on its other end, with the
# password given (none by default). The cable and the radio stop when the program closes.
# Usage: bash stubs/start.sh [RADIO_PASSWORD]
set -e
cd "$(dirname "$0")/.."
dotnet build tests -nologo -v q
socat pty,raw,echo=0,link=/dev/ttyUSB0 pty,raw,echo=0,link=/tmp/ttyUSB0-end &
trap 'kill $(jobs -p)' EXIT
while [ ! -e /tmp/ttyUSB0-end ]; do sleep 0.1; done
mono stubs/Radio/bin/Debug/net48/Radio.exe /tmp/ttyUSB0-end "$1" &
LD_PRELOAD=$PWD/stubs/Radio/bin/Debug/net48/ptyfix.so mono src/bin/Debug/net48/SYNOVEX.exe
