#!/usr/bin/env bash
# Starts the game-server stand-in and the game together, the game reading its commands from standard input; the server
# stops when the game ends. Options go to the game (--server ADDRESS, --fast); SERVER_ARGS to the server.
set -e
cd "$(dirname "$0")/.."
dotnet build start/Start.csproj -nologo -v q > /dev/null
dotnet build stubs/GameServer/GameServer.csproj -nologo -v q > /dev/null
dotnet run --no-build --project stubs/GameServer -- $SERVER_ARGS &
server=$!
trap 'kill $server 2> /dev/null' EXIT
# The game starts once the server takes connections on the login port the game dials.
until (: < /dev/tcp/127.0.0.1/6666) 2> /dev/null; do kill -0 $server; sleep 0.2; done
dotnet run --no-build --project start -- "$@"
