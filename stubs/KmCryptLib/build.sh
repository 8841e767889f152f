#!/usr/bin/env bash
# Builds the KmCryptLib.dll stand-in into the output folder given as $1, under the one file name
# that .NET probes there for CryptographyHelper's Windows path.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
gcc -shared -fPIC -O2 -o "$1/C:\\Windows\\twain_32\\KDSTWAIN\\KmCryptLib.dll" "$here/KmCryptLib.c" -lcrypto
