#!/usr/bin/env bash
# Installs what is missing (Mono, Xvfb), builds the solution and runs every test under Mono.
set -euo pipefail
cd "$(dirname "$0")"
source ./env.sh
ensure_tools
build_all
start_display
RUNNER=$(ls "${NUGET_PACKAGES:-$HOME/.nuget/packages}"/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
set +e
mono "$RUNNER" tests/bin/Release/net48/Ixdalin.Tests.dll -parallel none -noshadow "$@" | tee /tmp/xunit.$$.log
rc=${PIPESTATUS[0]}
set -e
# The plain closing line: "N passed, N failed".
sed -n 's/.*Total: \([0-9]*\), Errors: \([0-9]*\), Failed: \([0-9]*\), Skipped: \([0-9]*\).*/\1 \2 \3 \4/p' /tmp/xunit.$$.log | tail -1 |
	while read -r total errors failed skipped; do echo "$((total - failed - skipped)) passed, $((failed + errors)) failed, $skipped skipped"; done
rm -f /tmp/xunit.$$.log
exit $rc
