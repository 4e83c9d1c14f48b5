#!/bin/sh
# Builds the Windows file-path stand-in (see winpath.c). Usage: build.sh [output.so]
# Default output: libwinpath.so beside this script (stubs/winpath/libwinpath.so).
set -e
here=$(cd "$(dirname "$0")" && pwd)
out=${1:-${WINPATH_OUT:-$here/libwinpath.so}}
gcc -shared -fPIC -O2 -fno-delete-null-pointer-checks -Wall -o "$out" "$here/winpath.c" -ldl
