#!/bin/sh
# Starts the app: the web API stand-in (stubs/selmelia.Api) in the background on 127.0.0.1, then the console program
# (start/) that does Android's part, pointed at it. Stop with Ctrl+C (or close stdin).
set -e
cd "$(dirname "$0")"
PORT="${SELMELIA_API_PORT:-5080}"
dotnet build stubs/selmelia.Api/selmelia.Api.csproj -v q --nologo -clp:NoSummary
dotnet build start/selmelia.Start.csproj -v q --nologo -clp:NoSummary
dotnet stubs/selmelia.Api/bin/Debug/net10.0/selmelia.Api.dll "$PORT" &
API=$!
trap 'kill $API' EXIT
export SELMELIA_API_URL="http://127.0.0.1:$PORT/"
dotnet start/bin/Debug/net10.0/selmelia.Start.dll
