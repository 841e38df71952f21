#!/usr/bin/env bash
# Stand-in device network: starts one stand-in XP device (stubs/xpdevice.py stands in for the real
# device) at 198.18.1.N. Makes, if missing, the network namespace "xpdev" with a veth pair whose
# host side xpdev0 has 198.18.1.254/24 (an Ethernet-type interface, as GlobalApp.DoPingFunction
# needs); gives the device its address inside the namespace and starts it there. Safe to run
# again: a device already running under the same number is stopped first. Needs root. A stand-alone
# panel started with --alias moves itself to 198.18.1.249 while in its loader.
#
#   stubs/xpdev-start.sh N [--folder DIR] [--type XP|TFT|...] [--io STD,SAB,...] [--alias] [xpdevice.py options]
#
# Stop with stubs/xpdev-stop.sh N (or with no number: all devices and the namespace).
# Runtime files: /run/xpdev/N.pid, /run/xpdev/N.log.
set -eu
here="$(cd "$(dirname "$0")" && pwd)"
ns=xpdev
run=/run/xpdev
n="${1:?usage: xpdev-start.sh N [xpdevice.py options]}"
shift

ip netns list | grep -qw "^$ns" || ip netns add "$ns"
ip link show xpdev0 >/dev/null 2>&1 || ip link add xpdev0 type veth peer name xpdev1 netns "$ns"
ip addr replace 198.18.1.254/24 dev xpdev0
ip link set xpdev0 up
ip -n "$ns" link set lo up
ip -n "$ns" link set xpdev1 up
ip -n "$ns" route replace default via 198.18.1.254 dev xpdev1 onlink
# Taking one device's address away must leave the others' in place.
ip netns exec "$ns" sh -c 'for c in all xpdev1; do echo 1 > /proc/sys/net/ipv4/conf/$c/promote_secondaries; done'

"$here/xpdev-stop.sh" "$n"
ip -n "$ns" addr replace "198.18.1.$n/24" dev xpdev1
mkdir -p "$run"
: > "$run/$n.log"
ip netns exec "$ns" setsid python3 "$here/xpdevice.py" --number "$n" "$@" >>"$run/$n.log" 2>&1 < /dev/null &
echo $! > "$run/$n.pid"

# Wait until the device has bound its ports (or has failed).
for _ in $(seq 50); do
    grep -q " ready at " "$run/$n.log" && { cat "$run/$n.log"; exit 0; }
    kill -0 "$(cat "$run/$n.pid")" 2>/dev/null || break
    sleep 0.1
done
cat "$run/$n.log" >&2
echo "stand-in device $n did not start" >&2
exit 1
