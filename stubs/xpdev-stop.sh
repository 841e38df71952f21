#!/usr/bin/env bash
# Stand-in device network: stops stand-in devices started by stubs/xpdev-start.sh (stubs/xpdevice.py
# stands in for the real device) and takes their addresses 198.18.1.N away (and 198.18.1.249 from a
# stand-alone panel started with --alias), so they no longer answer ping. With no number it stops
# every stand-in device and removes the namespace "xpdev" and its veth pair. Safe to run again.
#
#   stubs/xpdev-stop.sh [N ...]
set -u
ns=xpdev
run=/run/xpdev

stop_device() {
    local n=$1 pid alias=""
    if [ -f "$run/$n.pid" ]; then
        pid=$(cat "$run/$n.pid")
        # Only the process this script family started for device n.
        if grep -qa "xpdevice.py" "/proc/$pid/cmdline" 2>/dev/null; then
            grep -qa -- "--alias" "/proc/$pid/cmdline" && alias=1
            kill "$pid" 2>/dev/null
            for _ in $(seq 50); do kill -0 "$pid" 2>/dev/null || break; sleep 0.1; done
        fi
        rm -f "$run/$n.pid"
    fi
    ip -n "$ns" addr del "198.18.1.$n/24" dev xpdev1 2>/dev/null
    [ -n "$alias" ] && ip -n "$ns" addr del 198.18.1.249/24 dev xpdev1 2>/dev/null
    return 0
}

if [ $# -gt 0 ]; then
    for n in "$@"; do stop_device "$n"; done
    exit 0
fi
for pidfile in "$run"/*.pid; do
    [ -e "$pidfile" ] && stop_device "$(basename "$pidfile" .pid)"
done
ip link del xpdev0 2>/dev/null
ip netns del "$ns" 2>/dev/null
exit 0
