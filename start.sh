#!/usr/bin/env bash
# Builds src and serves it on http://127.0.0.1:8080/ in place of IIS:
# fastcgi-mono-server4 (Mono's System.Web) behind nginx. Stopping this script stops both.
set -e
cd "$(dirname "$0")"
dotnet build src
fastcgi-mono-server4 /applications=/:src /socket=tcp:127.0.0.1:9000 &
trap 'kill $(jobs -p) 2>/dev/null' EXIT
nginx -p "$PWD" -c nginx.conf -e stderr -g 'daemon off;'
