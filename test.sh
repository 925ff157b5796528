#!/usr/bin/env bash
# Builds everything and runs all tests under a virtual display. The tests start the stand-in
# servers themselves and load the stand-in map page (stubs/).
set -e
cd "$(dirname "$0")"
export MONO_BROWSER_ENGINE=webkit MONO_IOMAP=all
dotnet build ServiceMapping.sln -nologo -v q
xvfb-run -a -s "-screen 0 1280x1024x24" dotnet test ServiceMapping.sln --no-build -nologo "$@"
