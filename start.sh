#!/usr/bin/env bash
# Starts the program with the stand-ins it needs: builds the program and the SQL Server stand-in, starts the SQL
# Server stand-in (data in .run/sql) and the refusing licence servers, writes the program's settings on first run,
# runs the program (under Xvfb when there is no display) and stops the stand-ins when it exits.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build src/Torlevik.csproj -nologo -v q
dotnet build stubs/SqlServer/SqlServer.csproj -nologo -v q
bin=src/bin/Debug/net48
run=$PWD/.run
mkdir -p "$run/sql"

# First run: the SQL-engine mode marker (StarterMainForm: TorlevikWeb.ini beside the program) and the parameters file
# that the connection settings form writes (Torlevik.ini), with the multi-dossier administration on.
if [ ! -f "$bin/TorlevikWeb.ini" ]; then
    printf '[Torlevik]\n' > "$bin/TorlevikWeb.ini"
    printf '[Torlevik]\nLanguage = Francais\nIntegratedSecurity = NON\nMultiDossiers = 1\n' > "$bin/Torlevik.ini"
fi
# The server: the one the central database's connection file names (TorlevikConnect.ini, written by the program when
# it creates the central database), else the one chosen on first run (port 1433 when free, else a free port).
if [ -f "$bin/TorlevikConnect.ini" ]; then
    server=$(sed -n 's/^ *SqlServer *= *//p' "$bin/TorlevikConnect.ini" | tr -d '\r')
elif [ -f "$run/server" ]; then
    server=$(cat "$run/server")
else
    port=$(python3 -c 'import socket
s = socket.socket()
try:
    s.bind(("127.0.0.1", 1433))
except OSError:
    s.bind(("127.0.0.1", 0))
print(s.getsockname()[1])')
    server=127.0.0.1,$port
    echo "$server" > "$run/server"
fi
case $server in
    *,*) port=${server##*,} ;;
    *) port=1433 ;;
esac

# First run: the sample dossier DEMO (README): its folder with its three ini files, and its database TorlevikDEMO made
# from the engine's script stubs/Engine/Dossier.sql by the stand-in as it starts, its backups kept in its folder.
dossier=$run/DEMO
script=()
if [ ! -d "$dossier" ]; then
    mkdir -p "$dossier"
    printf '[Torlevik]\r\nDossier = %s/\r\n' "$dossier" > "$dossier/multidossier.ini"
    printf '[Torlevik]\r\nSqlServer = %s\r\nDatabase = TorlevikDEMO\r\n' "$server" > "$dossier/TorlevikConnect.ini"
    printf '[Torlevik]\r\n' > "$dossier/TorlevikDossier.ini"
    { printf 'CREATE DATABASE TorlevikDEMO\nGO\nUSE TorlevikDEMO\nGO\n'; cat stubs/Engine/Dossier.sql
      printf "UPDATE PARAMETRES SET PVALUE = '%s/' WHERE PKEY = 'destinationDir'\n" "$dossier"; } > "$run/DEMO.sql"
    script=("$run/DEMO.sql")
fi
echo "Sample dossier: $dossier/"

pids=()
trap 'kill "${pids[@]}" 2>/dev/null || true' EXIT
dotnet stubs/SqlServer/bin/Debug/net10.0/SqlServerStandIn.dll "$port" "$run/sql" "${script[@]}" > "$run/sqlserver.log" 2>&1 &
pids+=($!)
# the licence servers: the socket one at the program's default address (localhost/9100), the SOAP one at the URL
# of App.config (http://127.0.0.1:18731/)
python3 stubs/LicenceServer/licence_server.py 9100 18731 > "$run/licence.log" 2>&1 &
pids+=($!)
[ -f "$bin/TorlevikConnect.ini" ] || echo "Give the server $server when creating the central database (Multi-dossiers menu)."
for _ in $(seq 100); do
    (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null && break
    sleep 0.1
done

cd "$bin"
if [ -n "${DISPLAY:-}" ]; then
    mono Torlevik.exe "$@"
else
    xvfb-run -a mono Torlevik.exe "$@"
fi
