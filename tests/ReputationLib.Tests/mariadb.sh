#!/usr/bin/env bash
# Starts the local MariaDB of the reputation store (005, 006) when it is not running (without
# systemd), then makes the database Reputationator, its user rep/rep and the table of
# 005_ReputationLib/sql/Reputationator.sql. Run by .ci/run and by the tests' RepSiteFixture.
cd "$(dirname "$0")/../.."
if ! mariadb-admin ping >/dev/null 2>&1; then
  { service mariadb start || (mysqld_safe &); } </dev/null >/dev/null 2>&1
  for _ in $(seq 60); do mariadb-admin ping >/dev/null 2>&1 && break; sleep 1; done
fi
mariadb -e "CREATE DATABASE IF NOT EXISTS Reputationator;
  CREATE USER IF NOT EXISTS 'rep'@'127.0.0.1' IDENTIFIED BY 'rep';
  CREATE USER IF NOT EXISTS 'rep'@'localhost' IDENTIFIED BY 'rep';
  GRANT ALL ON Reputationator.* TO 'rep'@'127.0.0.1';
  GRANT ALL ON Reputationator.* TO 'rep'@'localhost';"
[ -n "$(mariadb -N Reputationator -e "SHOW TABLES LIKE 'Reputations'")" ] \
  || mariadb Reputationator < 005_ReputationLib/sql/Reputationator.sql
