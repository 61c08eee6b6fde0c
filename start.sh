#!/usr/bin/env bash
# Builds if needed, starts the stand-in server (stubs/Server) on a free local port, points Sollavan at it through
# the StandInRoot setting (StandIn.config beside Sollavan.exe) and starts Sollavan under Mono (under xvfb-run when
# there is no display). The stand-in prints on this console what it is asked, and the login codes it "e-mails".
set -e
cd "$(dirname "$0")"
exe=Sollavan/bin/Debug/net48/Sollavan.exe
server=stubs/Server/bin/Debug/net48/StubServer.exe
{ [ -f "$exe" ] && [ -f "$server" ]; } || dotnet build Sollavan.sln -c Debug >/dev/null
export MONO_IOMAP=all
port=$((20000 + RANDOM % 20000))
while (echo >"/dev/tcp/127.0.0.1/$port") 2>/dev/null; do port=$((20000 + RANDOM % 20000)); done
mono "$server" "$port" &
server_pid=$!
config="$PWD/$(dirname "$exe")/StandIn.config"
trap 'kill "$server_pid" 2>/dev/null; rm -f "$config"' EXIT
printf '<appSettings>\n  <add key="StandInRoot" value="http://127.0.0.1:%s" />\n</appSettings>\n' "$port" > "$config"
for _ in $(seq 100); do (echo >"/dev/tcp/127.0.0.1/$port") 2>/dev/null && break; sleep 0.1; done
# The program runs from its install folder, as on Windows (it finds Resources\Sollavan.ico from there).
cd "$(dirname "$exe")"
if [ -z "${DISPLAY:-}" ]; then
  xvfb-run -a -s "-screen 0 1280x1024x24" mono Sollavan.exe "$@"
else
  mono Sollavan.exe "$@"
fi
