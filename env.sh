# Shared by test.sh and run.sh: tools, build and display.
export MONO_IOMAP=all
export MONO_REGISTRY_PATH="${MONO_REGISTRY_PATH:-$PWD/.registry}"
# Mono's EventLog writes to files here (005 logs start-up errors there).
export MONO_EVENTLOG_TYPE="${MONO_EVENTLOG_TYPE:-local:$PWD/.eventlog}"

ensure_tools() {
	local missing=
	command -v mono >/dev/null && command -v resgen >/dev/null && command -v gacutil >/dev/null || missing=1
	command -v Xvfb >/dev/null || missing=1
	command -v gcc >/dev/null || missing=1
	if [ -n "$missing" ]; then
		apt-get update
		DEBIAN_FRONTEND=noninteractive apt-get install -y mono-complete xvfb gcc
	fi
}

build_all() {
	dotnet build Ixdalin.sln -c Release -nologo -v q
}

start_display() {
	if [ -z "${DISPLAY:-}" ]; then
		Xvfb :99 -screen 0 1280x1024x24 >/dev/null 2>&1 &
		trap "kill $! 2>/dev/null || true" EXIT
		export DISPLAY=:99
		sleep 1
	fi
}
