#!/usr/bin/env bash
# Starts the game: the game's HTTP server stand-in and the Photon cloud's stand-in (the relay) on loopback, each
# unless one already answers there, then the example with http_proxy pointing the game's addresses at the server.
# Typed commands go to the example; `help` lists them. Servers this script started stop when it ends.
set -e
cd "$(dirname "$0")/.."
url=${GAME_SERVER_URLS:-http://127.0.0.1:5080}
export PHOTON_RELAY_ADDRESS=${PHOTON_RELAY_ADDRESS:-127.0.0.1:5055}
dotnet build -v q -nologo stubs/GameServer >&2
dotnet build -v q -nologo stubs/PhotonRelay >&2
dotnet build -v q -nologo example >&2
listening() { (exec 3<>"/dev/tcp/${1%:*}/${1##*:}") 2>/dev/null; }
started=()
trap 'kill "${started[@]}" 2>/dev/null' EXIT
if ! listening "${url#http://}"; then
  dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll --urls "$url" > "${TMPDIR:-/tmp}/game-server.log" 2>&1 &
  started+=($!)
  for _ in $(seq 100); do listening "${url#http://}" && break; sleep 0.2; done
fi
if ! listening "$PHOTON_RELAY_ADDRESS"; then
  dotnet stubs/PhotonRelay/bin/Debug/net10.0/PhotonRelay.dll > "${TMPDIR:-/tmp}/photon-relay.log" 2>&1 &
  started+=($!)
  for _ in $(seq 100); do listening "$PHOTON_RELAY_ADDRESS" && break; sleep 0.2; done
fi
http_proxy=$url dotnet example/bin/Debug/net10.0/Example.dll "$@"
