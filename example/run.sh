#!/usr/bin/env bash
# Starts the game: the game's HTTP server stand-in on loopback (unless one already answers there), then the
# example with http_proxy pointing the game's addresses at it. Typed commands go to the example; `help` lists them.
set -e
cd "$(dirname "$0")/.."
url=${GAME_SERVER_URLS:-http://127.0.0.1:5080}
hostport=${url#http://}
dotnet build -v q -nologo stubs/GameServer >&2
dotnet build -v q -nologo example >&2
listening() { (exec 3<>"/dev/tcp/${hostport%:*}/${hostport##*:}") 2>/dev/null; }
if ! listening; then
  dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll --urls "$url" > "${TMPDIR:-/tmp}/game-server.log" 2>&1 &
  server=$!
  trap 'kill $server 2>/dev/null' EXIT
  for _ in $(seq 100); do listening && break; sleep 0.2; done
fi
http_proxy=$url dotnet example/bin/Debug/net10.0/Example.dll "$@"
