#!/usr/bin/env bash
# Builds the solution and runs the tests; on Linux the net48 tests run under Mono.
set -euo pipefail
cd "$(dirname "$0")"
if ! command -v mono >/dev/null || ! command -v ip >/dev/null; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y mono-complete iproute2
fi
dotnet build TeachDesktop.sln
# The device: this machine has no WMI and only locally administered MAC addresses, so the tests run
# in a network namespace of their own that holds a veth NIC with a universally administered MAC.
ns=teachdesktop-test-$$
ip netns add "$ns"
trap 'ip netns delete "$ns"' EXIT
ip -n "$ns" link set lo up
ip -n "$ns" link add td0 address 00:16:3e:5a:10:01 type veth peer name td1
ip netns exec "$ns" dotnet test TeachDesktop.sln --no-build
