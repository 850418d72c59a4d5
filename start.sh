#!/usr/bin/env bash
# Start command: setup and build (common.sh), then PelmeVik from the scratch folder run/, where
# the Windows paths of the code become files.
source "$(dirname "$0")/common.sh"
cd "$ROOT/run"
if [ -n "${DISPLAY:-}" ]; then
    mono "$BIN/PelmeVik.exe"
else
    xvfb-run -a -s "-screen 0 1280x1024x24" mono "$BIN/PelmeVik.exe"
fi
