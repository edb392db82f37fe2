#!/bin/bash
# Serves the example on http://127.0.0.1:$ORGCHART_PORT (default 8080): builds 001, lays out the
# site in SharePoint's URL layout under example/site, starts fastcgi-mono-server4 behind nginx.
# "start.sh stop" stops both.
set -e
HERE=$(cd "$(dirname "$0")" && pwd)
ROOT=$(dirname "$HERE")
SITE=$HERE/site
PORT=${ORGCHART_PORT:-8080}
FASTCGI_PORT=$((PORT + 1))
export MONO_IOMAP=all
export SP_LOG_FILE=${SP_LOG_FILE:-$SITE/sharepoint-uls.log}

stop()
{
    for name in nginx mono; do
        if [ -f "$SITE/$name.pid" ]; then
            kill "$(cat "$SITE/$name.pid")" 2>/dev/null || true
            rm -f "$SITE/$name.pid"
        fi
    done
}

stop
if [ "$1" = stop ]; then
    exit 0
fi

dotnet build -c Release "$ROOT/001_Jalvitor/Jalvitor.OrgChart.csproj"
OUT=$ROOT/001_Jalvitor/bin/Release/net48
SRC=$ROOT/001_Jalvitor/src/Jalvitor/OrgChart

# The site keeps what it holds between starts (nothing is deleted); the files below are laid over it.
mkdir -p "$SITE/bin" "$SITE/App_Code" "$SITE/App_Data" "$SITE/tmp" \
    "$SITE/_CONTROLTEMPLATES/15/Jalvitor.OrgChart/Jalvitor.OrgChart/OrgChart" \
    "$SITE/_layouts/Jalvitor/OrgChart/Pages/Configuration" \
    "$SITE/_layouts/15/Jalvitor.OrgChart/Licenses" \
    "$SITE/_vti_bin/Jalvitor.OrgChart"
cp "$OUT"/*.dll "$SITE/bin/"
cp "$OUT"/*.pdb "$SITE/bin/" 2>/dev/null || true
cp "$SRC/ControlTemplates/OrgChart/OrgChartControl.ascx" "$SITE/_CONTROLTEMPLATES/15/Jalvitor.OrgChart/Jalvitor.OrgChart/OrgChart/"
cp "$SRC/Pages/AddPerson.aspx" "$SRC/Pages/EditPerson.aspx" "$SITE/_layouts/Jalvitor/OrgChart/Pages/"
cp "$SRC/Pages/Configuration/ConfigurationSettings.aspx" "$SITE/_layouts/Jalvitor/OrgChart/Pages/Configuration/"
cp "$SRC/Service/OrgChartService.svc" "$SITE/_vti_bin/Jalvitor.OrgChart/"
cp "$HERE/web.config" "$HERE/Global.asax" "$HERE/default.aspx" "$SITE/"
cp "$HERE/App_Code/"*.cs "$SITE/App_Code/"
cp "$HERE/profiles.txt" "$SITE/App_Data/"
sed -e "s|@SITE@|$SITE|g" -e "s|@PORT@|$PORT|g" -e "s|@FASTCGI_PORT@|$FASTCGI_PORT|g" "$HERE/nginx.conf.template" > "$SITE/nginx.conf"

setsid fastcgi-mono-server4 /applications=/:"$SITE" /socket=tcp:127.0.0.1:$FASTCGI_PORT > "$SITE/mono.log" 2>&1 < /dev/null &
echo $! > "$SITE/mono.pid"
nginx -e "$SITE/nginx-error.log" -c "$SITE/nginx.conf" -p "$SITE/"

URL=http://127.0.0.1:$PORT/default.aspx
for i in $(seq 1 120); do
    CODE=$(curl -s -o /dev/null -w '%{http_code}' "$URL" || true)
    if [ "$CODE" = 200 ]; then
        echo "Serving $URL (logs in $SITE; stop with: $0 stop)"
        exit 0
    elif [ "$CODE" != 000 ] && [ "$CODE" != 502 ]; then
        break
    fi
    sleep 1
done
echo "$URL answers ${CODE:-nothing}; see $SITE/mono.log and $SITE/nginx-error.log" >&2
exit 1
