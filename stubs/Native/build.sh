#!/bin/sh
# Builds the native stand-in for user32/gdi32 (see torlevik_native.c) next to the program:
#   stubs/Native/build.sh OUTPUT_DIR
set -e
cc -shared -fPIC -O2 -o "${1:-.}/libtorleviknative.so" "$(dirname "$0")/torlevik_native.c"
