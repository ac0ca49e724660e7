#!/bin/bash
# Sustituto (stand-in) del servidor de base de datos del ERP: arranca MariaDB si no responde, crea de nuevo
# la base cfdi_demo y el usuario cfdi (contraseña cfdi33) y carga en orden los archivos SQL dados.
# Uso: bash stubs/mariadb.sh [archivo.sql ...]   (necesita root: entra como root por el socket unix)
set -e

for f in "$@"; do
    [ -r "$f" ] || { echo "mariadb.sh: no se puede leer $f" >&2; exit 1; }
done

if ! mysqladmin ping >/dev/null 2>&1; then
    mkdir -p /run/mysqld
    chown mysql:mysql /run/mysqld
    echo "mariadb.sh: arrancando MariaDB"
    # setsid: el servidor sigue vivo al terminar este script o su grupo de procesos
    setsid mysqld_safe </dev/null >/dev/null 2>&1 &
    # Espera a que responda (máximo 60 segundos)
    for i in $(seq 60); do
        mysqladmin ping >/dev/null 2>&1 && break
        sleep 1
    done
    mysqladmin ping >/dev/null 2>&1 || { echo "mariadb.sh: MariaDB no respondió" >&2; exit 1; }
fi

mysql <<'SQL'
DROP DATABASE IF EXISTS cfdi_demo;
CREATE DATABASE cfdi_demo CHARACTER SET utf8mb4;
CREATE USER IF NOT EXISTS 'cfdi'@'localhost' IDENTIFIED BY 'cfdi33';
CREATE USER IF NOT EXISTS 'cfdi'@'127.0.0.1' IDENTIFIED BY 'cfdi33';
ALTER USER 'cfdi'@'localhost' IDENTIFIED BY 'cfdi33';
ALTER USER 'cfdi'@'127.0.0.1' IDENTIFIED BY 'cfdi33';
GRANT ALL PRIVILEGES ON cfdi_demo.* TO 'cfdi'@'localhost';
GRANT ALL PRIVILEGES ON cfdi_demo.* TO 'cfdi'@'127.0.0.1';
FLUSH PRIVILEGES;
SQL

for f in "$@"; do
    echo "mariadb.sh: cargando $f"
    mysql --default-character-set=utf8mb4 cfdi_demo < "$f" || { echo "mariadb.sh: falló la carga de $f" >&2; exit 1; }
done
echo "mariadb.sh: base cfdi_demo lista"
