#!/usr/bin/env bash
# Starts one program or example by name: bash run.sh NAME [args]
set -euo pipefail
cd "$(dirname "$0")"
source ./env.sh
name="${1:-}"; shift || true
case "$name" in
	ptz) exe=examples/Ptz/bin/Release/net48/Ptz.exe ;;
	gacutilsubst) exe=003_JalraVioBISGacUtilSubst/bin/Release/net48/gacutilsubst.exe ;;
	process) exe=005_IxdalinVideoEngineProcess/bin/Release/net48/VideoEngine.Process.exe ;;
	clientdeploy) exe=stubs/WebHost/bin/Release/net48/WebHost.exe; set -- "${1:-8080}" 004_ClientDeploy /ClientDeploy ;;
	cameo) exe=examples/Cameo/bin/Release/net48/Cameo.exe ;;
	timeline) exe=examples/Timeline/bin/Release/net48/Timeline.exe ;;
	lormelia) exe=stubs/WebHost/bin/Release/net48/WebHost.exe; set -- "${1:-8081}" 007_LORMELIA /LORMELIA ;;
	*) echo "usage: bash run.sh ptz|cameo|gacutilsubst|clientdeploy|lormelia|process|timeline [args]" >&2; exit 2 ;;
esac
ensure_tools
[ -f "$exe" ] || build_all >&2
start_display
exec mono "$exe" "$@"
