#!/bin/sh
# Builds every native stand-in: stubs/native/<name>/*.c -> <out>/lib<name>.so (gcc, linked with
# the system zlib and libm). Run by the BuildNativeStubs target of src/Game.csproj; a library is
# rebuilt only when one of its sources is newer.
set -e
here=$(cd "$(dirname "$0")" && pwd)
out=${1:-$here/bin}
mkdir -p "$out"
for dir in "$here"/*/; do
    name=$(basename "$dir")
    [ "$name" = bin ] && continue
    ls "$dir"*.c >/dev/null 2>&1 || continue
    lib="$out/lib$name.so"
    if [ -f "$lib" ] && [ -z "$(find "$dir" -name '*.[ch]' -newer "$lib")" ]; then continue; fi
    gcc -shared -fPIC -O2 -I"$dir" -o "$lib.tmp.$$" "$dir"*.c -lz -lm
    mv -f "$lib.tmp.$$" "$lib"
    echo "built $lib"
done
