#!/usr/bin/env bash
# Arranca lo que necesitan las pruebas (MariaDB con los datos de demostración y Xvfb),
# compila todo y corre las pruebas xunit bajo Mono.
set -euo pipefail
cd "$(dirname "$0")/.."
bash stubs/mariadb.sh src/schema.mysql.sql example/demo/demo.sql
if [ -z "${DISPLAY:-}" ]; then
  export DISPLAY=:99
  if ! xdpyinfo -display :99 >/dev/null 2>&1; then
    Xvfb :99 -screen 0 1280x1024x24 -nolisten tcp >/dev/null 2>&1 &
    sleep 2
  fi
fi
dotnet test tests/tests.csproj --nologo
