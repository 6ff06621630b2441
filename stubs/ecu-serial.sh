#!/usr/bin/env bash
# Stand-in for the ECU on a serial port: a pseudo-terminal pair from socat plays the serial line,
# and the lines of myecu-sample.log are fed to its far end, each ending in CR as the ECU sends them,
# one every 20 ms, round and round, until COMMAND ends. COMMAND runs with MYECU_PORT set to the
# near end and with the ptyserial.c shim preloaded, so that Mono's SerialPort can open a pty.
# Usage: stubs/ecu-serial.sh COMMAND...   (MYECU_PORT, default /tmp/ttyMyECU)
set -u
here=$(cd "$(dirname "$0")" && pwd)
port=${MYECU_PORT:-/tmp/ttyMyECU}
shim=$here/ptyserial.so
[ -f "$shim" ] || gcc -shared -fPIC -o "$shim" "$here/ptyserial.c" -ldl || exit 1

rm -f "$port" "$port.ecu"
socat pty,raw,echo=0,link="$port" pty,raw,echo=0,link="$port.ecu" &
socat_pid=$!
for _ in $(seq 100); do
    [ -e "$port" ] && [ -e "$port.ecu" ] && break
    sleep 0.05
done

(
    while :; do
        while IFS= read -r line; do
            printf '%s\r' "${line%$'\r'}"
            sleep 0.02
        done < "$here/myecu-sample.log"
    done > "$port.ecu"
) &
feeder_pid=$!

export MYECU_PORT=$port
LD_PRELOAD=$shim "$@"
status=$?
kill "$feeder_pid" "$socat_pid" 2>/dev/null
wait 2>/dev/null
exit $status
