#!/usr/bin/env bash
# Builds the example and the SQL Server stand-in, starts the stand-in with a fresh database on
# the port that App.config names, runs the example under Mono, and stops the stand-in.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build stubs/SqlServer/SqlServer.csproj -nologo -v q
dotnet build examples/Example.csproj -nologo -v q
port=$(sed -n 's/.*127\.0\.0\.1,\([0-9]*\).*/\1/p' examples/App.config)
database=$(mktemp)
mono stubs/SqlServer/bin/Debug/net48/SqlServer.exe "$port" "$database" &
server=$!
trap 'kill $server; rm -f "$database"' EXIT
for i in $(seq 50); do
  (echo >"/dev/tcp/127.0.0.1/$port") 2>/dev/null && break
  sleep 0.2
done
mono examples/bin/Debug/net48/Example.exe
