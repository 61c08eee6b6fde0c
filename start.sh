#!/usr/bin/env bash
# Builds if needed and starts Sollavan under Mono (under xvfb-run when there is no display).
set -e
cd "$(dirname "$0")"
exe=003_Sollavan/bin/Debug/net48/Sollavan.exe
[ -f "$exe" ] || dotnet build Sollavan.sln -c Debug >/dev/null
export MONO_IOMAP=all
if [ -z "${DISPLAY:-}" ]; then
  exec xvfb-run -a -s "-screen 0 1280x1024x24" mono "$exe" "$@"
fi
exec mono "$exe" "$@"
