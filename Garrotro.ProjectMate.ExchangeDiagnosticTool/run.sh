#!/usr/bin/env bash
# Runs the diagnostic tool against the stand-ins of stubs/: builds both, starts the SQL Server
# stand-in in the background on the port that App.config names, passes the arguments on to the
# tool and stops the stand-in afterwards. The Exchange stand-in's store is EWS_STUB_STORE.
set -e
cd "$(dirname "$0")/.."
dotnet build -nologo -v q stubs/SqlServer/SqlServer.csproj >/dev/null
dotnet build -nologo -v q Garrotro.ProjectMate.ExchangeDiagnosticTool/Garrotro.ProjectMate.ExchangeDiagnosticTool.csproj >/dev/null
dotnet stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll 14330 >/dev/null &
server=$!
trap 'kill $server' EXIT
until (echo > /dev/tcp/127.0.0.1/14330) 2>/dev/null; do sleep 0.2; done
dotnet Garrotro.ProjectMate.ExchangeDiagnosticTool/bin/Debug/net10.0/Garrotro.ProjectMate.ExchangeDiagnosticTool.dll "$@"
