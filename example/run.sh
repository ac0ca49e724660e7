#!/usr/bin/env bash
# Arranca el ejemplo sobre los datos de demostración: MariaDB (con los datos de demostración), Xvfb, el sustituto del servicio de cancelación y un servidor SMTP local;
# compila y ejecuta example.exe con los argumentos dados (por omisión: timbrar la venta de contado).
set -euo pipefail
cd "$(dirname "$0")/.."
# La base de demostración se carga sólo si no está; para empezar de nuevo:
# bash stubs/mariadb.sh src/schema.mysql.sql example/demo/demo.sql
if ! mysql -e 'SELECT 1 FROM cfdi_demo.variables LIMIT 1' >/dev/null 2>&1; then
  bash stubs/mariadb.sh src/schema.mysql.sql example/demo/demo.sql
fi
if [ -z "${DISPLAY:-}" ]; then
  export DISPLAY=:99
  if ! xdpyinfo -display :99 >/dev/null 2>&1; then
    Xvfb :99 -screen 0 1280x1024x24 -nolisten tcp >/dev/null 2>&1 &
    sleep 2
  fi
fi
dotnet build example/example.csproj --nologo -v q -clp:ErrorsOnly -o example/bin/run
cd example/bin/run
mono CancelService.exe >cancel.log 2>&1 &
pids=$!
python3 -m smtpd -n -c DebuggingServer 127.0.0.1:2525 >smtp.log 2>&1 &
pids="$pids $!"
trap 'kill $pids 2>/dev/null || true' EXIT
sleep 1
if [ $# -eq 0 ]; then set -- venta 1; fi
mono example.exe "$@"
