#!/usr/bin/env bash
# Installs and starts the test servers on 127.0.0.1: PostgreSQL, MariaDB, and the unixODBC DSNs
# for both. Settings come from the environment, with the loopback defaults the tests use.
set -euo pipefail
PG_USER=${PG_USER:-pbtest}; PG_PASSWORD=${PG_PASSWORD:-pbtest}; PG_DATABASE=${PG_DATABASE:-pbtest}
MY_USER=${MY_USER:-pbtest}; MY_PASSWORD=${MY_PASSWORD:-pbtest}; MY_DATABASE=${MY_DATABASE:-pbtest}
export DEBIAN_FRONTEND=noninteractive
PACKAGES="postgresql mariadb-server unixodbc odbc-postgresql odbc-mariadb gcc"
if ! dpkg -s $PACKAGES >/dev/null 2>&1; then
  apt-get update -qq
  apt-get install -y -qq $PACKAGES >/dev/null
fi

# PostgreSQL, password login on 127.0.0.1.
PGV=$(ls /usr/lib/postgresql | sort -n | tail -1)
[ -d /etc/postgresql/$PGV/main ] || pg_createcluster $PGV main >/dev/null
sed -i "s/^#\?listen_addresses.*/listen_addresses = '127.0.0.1'/" /etc/postgresql/$PGV/main/postgresql.conf
pg_ctlcluster $PGV main status >/dev/null 2>&1 || pg_ctlcluster $PGV main start
for i in $(seq 30); do su postgres -c "psql -qtAc 'select 1'" >/dev/null 2>&1 && break; sleep 1; done
su postgres -c "psql -qtAc \"select 1 from pg_roles where rolname='$PG_USER'\"" | grep -q 1 \
  || su postgres -c "psql -qc \"create role $PG_USER login superuser password '$PG_PASSWORD'\""
su postgres -c "psql -qtAc \"select 1 from pg_database where datname='$PG_DATABASE'\"" | grep -q 1 \
  || su postgres -c "psql -qc \"create database $PG_DATABASE owner $PG_USER\""
# A login whose password holds ';' and '=', on both servers.
su postgres -c "psql -qtAc \"select 1 from pg_roles where rolname='pb_semi'\"" | grep -q 1 \
  || su postgres -c "psql -qc \"create role pb_semi login password 'pb;semi=1'\""

# MariaDB on 127.0.0.1.
mkdir -p /run/mysqld && chown mysql:mysql /run/mysqld
if ! mariadb-admin ping >/dev/null 2>&1; then
  (mariadbd-safe --user=mysql --bind-address=127.0.0.1 >/dev/null 2>&1 &)
  for i in $(seq 60); do mariadb-admin ping >/dev/null 2>&1 && break; sleep 1; done
fi
mariadb -e "CREATE DATABASE IF NOT EXISTS $MY_DATABASE;
  CREATE USER IF NOT EXISTS '$MY_USER'@'localhost' IDENTIFIED BY '$MY_PASSWORD';
  CREATE USER IF NOT EXISTS '$MY_USER'@'127.0.0.1' IDENTIFIED BY '$MY_PASSWORD';
  GRANT ALL ON *.* TO '$MY_USER'@'localhost' WITH GRANT OPTION;
  GRANT ALL ON *.* TO '$MY_USER'@'127.0.0.1' WITH GRANT OPTION;
  CREATE USER IF NOT EXISTS 'pb_semi'@'localhost' IDENTIFIED BY 'pb;semi=1';
  CREATE USER IF NOT EXISTS 'pb_semi'@'127.0.0.1' IDENTIFIED BY 'pb;semi=1';
  GRANT SELECT ON $MY_DATABASE.* TO 'pb_semi'@'localhost';
  GRANT SELECT ON $MY_DATABASE.* TO 'pb_semi'@'127.0.0.1'; FLUSH PRIVILEGES;"

# ODBC data sources for both servers.
cat > /etc/odbc.ini <<INI
[pbtest_pg]
Driver = PostgreSQL Unicode
Servername = 127.0.0.1
Port = ${PG_PORT:-5432}
Database = $PG_DATABASE
Username = $PG_USER
Password = $PG_PASSWORD

[pbtest_my]
Driver = MariaDB Unicode
Server = 127.0.0.1
Port = ${MY_PORT:-3306}
Database = $MY_DATABASE
User = $MY_USER
Password = $MY_PASSWORD
INI
