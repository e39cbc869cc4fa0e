#!/usr/bin/env bash
# Installs the Debian packages that the program and its tests need.
set -e
export DEBIAN_FRONTEND=noninteractive
apt-get update -qq
apt-get install -y -qq mono-complete mono-fastcgi-server4 nginx-light curl > /dev/null
