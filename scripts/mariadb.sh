#!/usr/bin/env bash
# Installs (Debian's mariadb-server) and starts MariaDB on this machine, then creates the database
# and user that src/appsettings.json names, and the test database the tests use.
set -euo pipefail
if ! command -v mariadbd >/dev/null 2>&1; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mariadb-server >/dev/null
fi
if ! mysqladmin -uroot status >/dev/null 2>&1; then
    mkdir -p /run/mysqld && chown mysql:mysql /run/mysqld
    (mysqld_safe --user=mysql --bind-address=127.0.0.1 >/dev/null 2>&1 &)
    for _ in $(seq 1 60); do mysqladmin -uroot status >/dev/null 2>&1 && break; sleep 1; done
fi
mysql -uroot <<'SQL'
CREATE DATABASE IF NOT EXISTS quarano_portal CHARACTER SET utf8mb4 COLLATE utf8mb4_unicode_ci;
CREATE DATABASE IF NOT EXISTS quarano_portal_test CHARACTER SET utf8mb4 COLLATE utf8mb4_unicode_ci;
CREATE USER IF NOT EXISTS 'quarano'@'127.0.0.1' IDENTIFIED BY 'quarano';
CREATE USER IF NOT EXISTS 'quarano'@'localhost' IDENTIFIED BY 'quarano';
GRANT ALL PRIVILEGES ON quarano_portal.* TO 'quarano'@'127.0.0.1', 'quarano'@'localhost';
GRANT ALL PRIVILEGES ON quarano_portal_test.* TO 'quarano'@'127.0.0.1', 'quarano'@'localhost';
FLUSH PRIVILEGES;
SQL
echo "MariaDB ready on 127.0.0.1:3306"
