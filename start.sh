#!/bin/bash
# Serves a built site (default src/) at http://127.0.0.1:$PORT/ through nginx and mono-fastcgi-server4; Ctrl-C stops both.
root=$(realpath "${1:-$(dirname "$0")/src}")
port=${PORT:-8080} fcgi=${FCGI_PORT:-9000} run=$(mktemp -d)
sed "s|@ROOT@|$root|; s|@PORT@|$port|; s|@FCGI@|$fcgi|; s|@RUN@|$run|" "$(dirname "$0")/nginx.conf" > "$run/nginx.conf"
MONO_IOMAP=all fastcgi-mono-server4 /applications=/:"$root" /socket=tcp:127.0.0.1:$fcgi &
nginx -c "$run/nginx.conf" -e "$run/error.log" &
trap 'kill $(jobs -p); rm -rf "$run"' EXIT
wait
