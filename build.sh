#!/bin/bash
# Builds the plug-in and runs its tests or its start.
#   bash build.sh test            build, then run the tests under Xvfb
#   bash build.sh start [value]   build, then start the example (the host's part): the desktop
#                                 window, or with "tune <value>" the tuning run
set -e
cd "$(dirname "$0")"
missing=""
for p in mono-complete xvfb xauth libgdiplus; do
  dpkg -s "$p" >/dev/null 2>&1 || missing="$missing $p"
done
if [ -n "$missing" ]; then
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y $missing
fi
export MONO_IOMAP=all
mkdir -p /temp
case "$1" in
  test)
    dotnet build example/ArcitecStart.csproj
    dotnet build tests/Arcitec.Tests.csproj
    xvfb-run -a dotnet test tests/Arcitec.Tests.csproj --no-build
    ;;
  start)
    dotnet build example/ArcitecStart.csproj
    shift
    cd example/bin/Debug/net48
    if [ -n "$DISPLAY" ]; then mono ArcitecStart.exe "$@"; else xvfb-run -a mono ArcitecStart.exe "$@"; fi
    ;;
  *)
    echo "usage: bash build.sh test | bash build.sh start" >&2
    exit 2
    ;;
esac
