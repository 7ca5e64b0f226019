#!/usr/bin/env bash
# Stand-in download server: builds the stand-in installer (stubs/StubInstaller), serves it under
# FILENAME_32 and FILENAME_64 with Python's http.server on 127.0.0.1:8431 (REMOTE_URI), runs the
# given command with MONO_IOMAP=all and a registry folder of this run, on the display if there is
# one, else under xvfb-run, and stops the server when the command ends.
# Usage: bash stubs/run.sh COMMAND [ARGS...]
set -eu
stubs=$(cd "$(dirname "$0")" && pwd)
export STUB_RUN_DIR=$(mktemp -d)
export STUB_CLIENT=$stubs/client.sh
export MONO_IOMAP=all MONO_REGISTRY_PATH=$STUB_RUN_DIR/registry

dotnet build "$stubs/StubInstaller" -o "$STUB_RUN_DIR/bin" -v q -nologo >/dev/null
mkdir -p "$STUB_RUN_DIR/www"
for name in hprintclient32.msi hprintclient64.msi; do
    cp "$STUB_RUN_DIR/bin/StubInstaller.exe" "$STUB_RUN_DIR/www/$name"
done

python3 -m http.server 8431 --bind 127.0.0.1 --directory "$STUB_RUN_DIR/www" >"$STUB_RUN_DIR/server.log" 2>&1 &
server=$!
trap 'kill $server' EXIT
for i in $(seq 50); do
    (echo >/dev/tcp/127.0.0.1/8431) 2>/dev/null && break
    sleep 0.1
done

echo "stand-in run folder: $STUB_RUN_DIR"
if [ -n "${DISPLAY:-}" ]; then "$@"; else xvfb-run -a "$@"; fi
