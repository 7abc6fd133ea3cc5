#!/usr/bin/env bash
# The start: builds the game, starts the game server stand-in on $PORT (8080), then the game from scene 0 (the example),
# which runs until the game quits or for the number of frames given as the first argument. The server stops after it.
# The game's data folder (preferences, downloads) and the server's state file are in $UNITY_PERSISTENT_DATA_PATH.
set -euo pipefail
cd "$(dirname "$0")/.."
PORT="${PORT:-8080}"
export UNITY_PERSISTENT_DATA_PATH="${UNITY_PERSISTENT_DATA_PATH:-${TMPDIR:-/tmp}/fishtank-game}"
export GAME_SERVER_URL="http://127.0.0.1:$PORT/?" AD_ROTATOR_SERVER_URL="http://127.0.0.1:$PORT/?"
mkdir -p "$UNITY_PERSISTENT_DATA_PATH"
build() { out=$(dotnet build "$1" -nologo -v q 2>&1) || { echo "$out"; exit 1; }; }
build stubs/GameServer/GameServer.csproj
build example/Example.csproj
set -m
dotnet run --no-build --project stubs/GameServer -- "$PORT" "$UNITY_PERSISTENT_DATA_PATH/server-state.json" &
server=$!
set +m
trap 'kill -- -$server 2>/dev/null || true' EXIT
until (exec 3<>"/dev/tcp/127.0.0.1/$PORT") 2>/dev/null; do kill -0 $server 2>/dev/null || exit 1; sleep 0.2; done
dotnet run --no-build --project example -- "$@"
