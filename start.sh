#!/usr/bin/env bash
# Starts a program on the stand-ins (stubs/), building first if needed:
#   ./start.sh forms              the test program of Service.Mapping.Forms
#   ./start.sh report [IMAGE_ID]  the report program's mapper (Service.Mapping.Branevik) on a copy
#                                 of the sample report in out/report/, optionally with a map's image id
# Without a DISPLAY the program runs under xvfb-run.
set -e
cd "$(dirname "$0")"
port=${SERVICE_MAPPING_PORT:-8731}
export MONO_BROWSER_ENGINE=webkit MONO_IOMAP=all
export SERVICE_MAPPING_GEOCODE_URL=http://127.0.0.1:$port/REST/v1/Locations/
export SERVICE_MAPPING_ELEVATION_URL=http://127.0.0.1:$port/Elevation_Service.asmx
export SERVICE_MAPPING_AUTHORIZE_URL=http://127.0.0.1:$port/Service.asmx
[ -f Service.Mapping.Branevik/bin/Debug/net48/Service.Mapping.Branevik.exe ] || dotnet build ServiceMapping.sln -nologo -v q
if ! (exec 3<>/dev/tcp/127.0.0.1/$port) 2>/dev/null; then
  mono stubs/Servers/bin/Debug/net48/Service.Mapping.StandInServers.exe "$port" &
  server=$!
  trap 'kill $server' EXIT
  sleep 1
fi
run=()
[ -n "$DISPLAY" ] || run=(xvfb-run -a -s "-screen 0 1280x1024x24")
case "$1" in
  forms)
    "${run[@]}" mono Service.Mapping.Forms/bin/Debug/net48/Service.Mapping.Forms.exe "http://127.0.0.1:$port/map" test-key ;;
  report)
    shift
    [ -f out/report/report.xml ] || { mkdir -p out; cp -r stubs/SampleReport out/report; }
    export SERVICE_MAPPING_REPORT=$PWD/out/report/report.xml
    "${run[@]}" mono Service.Mapping.Branevik/bin/Debug/net48/Service.Mapping.Branevik.exe "$@" ;;
  *)
    echo "usage: $0 forms | report [IMAGE_ID]" >&2; exit 2 ;;
esac
