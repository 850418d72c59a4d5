#!/usr/bin/env bash
# Test command: setup and build (common.sh), then the tests under Xvfb against the stand-in.
source "$(dirname "$0")/common.sh"
TESTBIN=$ROOT/tests/PelmeVik.Tests/bin/Release/net48
cp "${NUGET_PACKAGES:-$HOME/.nuget/packages}"/xunit.runner.console/2.9.3/tools/net48/* "$BIN/libuser32.so" "$TESTBIN/"
cp "$BIN/AutoUpdater.NET.dll" "$TESTBIN\\AutoUpdater.NET.dll"
# Il runner lavora nella cartella dei test: lì i percorsi Windows diventano file, tolti a ogni esecuzione.
rm -rf "$TESTBIN"/C:* "$TESTBIN"/c:* && cd "$TESTBIN"
set +e
xvfb-run -a -s "-screen 0 1280x1024x24" mono "$TESTBIN/xunit.console.exe" "$TESTBIN/PelmeVik.Tests.dll" -noshadow -noappdomain 2>&1 | tee output.txt
esito=${PIPESTATUS[0]}
riga=$(grep -E "Total: [0-9]+, Errors: [0-9]+, Failed: [0-9]+" output.txt | tail -1)
totale=$(sed -E 's/.*Total: ([0-9]+).*/\1/' <<< "$riga"); errori=$(sed -E 's/.*Errors: ([0-9]+).*/\1/' <<< "$riga")
falliti=$(sed -E 's/.*Failed: ([0-9]+).*/\1/' <<< "$riga"); saltati=$(sed -E 's/.*Skipped: ([0-9]+).*/\1/' <<< "$riga")
[ -n "$riga" ] || { totale=0; errori=1; falliti=0; saltati=0; }
echo "$((totale - falliti - saltati)) passed, $((falliti + errori)) failed"
[ "$esito" -eq 0 ] && [ -n "$riga" ]
