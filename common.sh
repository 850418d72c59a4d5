# Common part of test.sh and start.sh: installs what is missing, sets up the stand-ins, builds
# everything in Release and starts the services' stand-in (stopped when the caller exits).
set -euo pipefail
ROOT=$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)
BIN=$ROOT/src/bin/Release/net48
mancanti=()
for pacchetto in mono-complete xvfb xauth openssl gcc libx11-dev libxss-dev libxtst-dev; do
    dpkg -s "$pacchetto" >/dev/null 2>&1 || mancanti+=("$pacchetto")
done
if [ ${#mancanti[@]} -gt 0 ]; then
    apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${mancanti[@]}" >/dev/null
fi
bash "$ROOT/stubs/setup.sh"
dotnet build "$ROOT/tests/PelmeVik.Tests" -c Release -nologo -v q -clp:ErrorsOnly
dotnet build "$ROOT/stubs/Server" -c Release -nologo -v q -clp:ErrorsOnly
dotnet build "$ROOT/stubs/PelmeVikSetup" -c Release -nologo -v q -clp:ErrorsOnly
cp "$ROOT/stubs/PelmeVikSetup/bin/Release/net48/PelmeVikSetup.exe" "$ROOT/stubs/www/ftpnet/-update-/"
gcc -shared -fPIC -o "$BIN/libuser32.so" "$ROOT/stubs/user32/user32.c" -lX11 -lXss -lXtst
# Il programma cerca AutoUpdater.NET.dll con un percorso Windows: sotto Mono è questo nome di file.
cp "$BIN/AutoUpdater.NET.dll" "$BIN\\AutoUpdater.NET.dll"
mkdir -p "$ROOT/run"
ASPNETCORE_Kestrel__Certificates__Default__Path="$ROOT/stubs/certs/stub.pfx" ASPNETCORE_Kestrel__Certificates__Default__Password= \
    Logging__LogLevel__Default=Warning WS_PASSWORD='<WS_PASSWORD>' dotnet "$ROOT/stubs/Server/bin/Release/net10.0/Server.dll" \
    --urls "https://127.0.0.1:443;http://127.0.0.1:80" > "$ROOT/run/server.log" 2>&1 &
SERVER_PID=$!
trap 'kill $SERVER_PID 2>/dev/null || true' EXIT
for _ in $(seq 60); do
    curl -sf https://vendor.example/ip >/dev/null && break
    sleep 0.5
done
