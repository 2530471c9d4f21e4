#!/bin/sh
# Starts the site's host on 127.0.0.1:$PORT (8080 when unset): nginx in front of fastcgi-mono-server4,
# which runs Repository/src as /Repository and the deployment target stand-in stubs/target as
# /target; nginx serves Repository/download at /download/. "host/start.sh stop" stops both.
ROOT=$(cd "$(dirname "$0")/.." && pwd)
PORT=${PORT:-8080}
RUN=$ROOT/host/run
mkdir -p "$RUN" "$ROOT/Repository/download"
for p in nginx fastcgi; do
	[ -f "$RUN/$p.pid" ] || continue
	pid=$(cat "$RUN/$p.pid")
	# wait until it is gone, or the new server finds its port still taken
	kill "$pid" 2>/dev/null && while kill -0 "$pid" 2>/dev/null; do sleep 0.2; done
	rm -f "$RUN/$p.pid"
done
[ "$1" = stop ] && exit 0
sed -e "s|@ROOT@|$ROOT|g" -e "s|@RUN@|$RUN|g" -e "s|@USER@|$(id -un)|g" \
	-e "s|@PORT@|$PORT|g" -e "s|@FCGI_PORT@|$((PORT + 1))|g" "$ROOT/host/nginx.conf" > "$RUN/nginx.conf"
MONO_IOMAP=all fastcgi-mono-server4 /applications=/Repository:"$ROOT/Repository/src/",/target:"$ROOT/stubs/target/" \
	/socket=tcp:127.0.0.1:$((PORT + 1)) > "$RUN/fastcgi.log" 2>&1 &
echo $! > "$RUN/fastcgi.pid"
exec nginx -e "$RUN/error.log" -c "$RUN/nginx.conf"
