#!/usr/bin/env bash
# Starts the web sites' stand-in (stubs/Server) and DragDropDemo pointed at it as its HTTP proxy.
# Ctrl+C stops both; a number of seconds, if given, stops them after that long.
set -euo pipefail
cd "$(dirname "$0")/.."
port="${PORT:-5080}"
dotnet build stubs/Server -v q -nologo
dotnet stubs/Server/bin/Debug/net10.0/Server.dll --urls "http://127.0.0.1:$port" &
server=$!
trap 'kill $server 2>/dev/null' EXIT
until (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; do sleep 0.2; done
http_proxy="http://127.0.0.1:$port" dotnet run --project start -- "$@"
