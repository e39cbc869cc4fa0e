#!/usr/bin/env bash
# Installs the Debian packages that the program and its tests need.
set -e
export DEBIAN_FRONTEND=noninteractive
apt-get update -qq
apt-get install -y -qq mono-complete mono-fastcgi-server4 nginx-light curl mariadb-server unixodbc tdsodbc gcc libc6-dev > /dev/null
# The ODBC driver name that the code's connection strings use.
printf '[SQL Server]\nDescription=FreeTDS\nDriver=%s\n' "$(dpkg -L tdsodbc | grep '/libtdsodbc.so$')" | odbcinst -i -d -r > /dev/null
