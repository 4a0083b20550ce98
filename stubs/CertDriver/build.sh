#!/usr/bin/env bash
# Builds the certificate-driver stand-in (libTAPKFRSHClt.so, libAlritec_URI.so) with its data file
# into each directory given (beside the assemblies that DllImport TAPKFRSHClt.dll / Alritec_URI.dll).
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
for dir in "$@"; do
  mkdir -p "$dir"
  gcc -shared -fPIC -O2 -o "$dir/libTAPKFRSHClt.so" "$here/certdriver.c" -lcrypto
  gcc -shared -fPIC -O2 -o "$dir/libAlritec_URI.so" "$here/uri.c"
  cp "$here/certdriver.txt" "$dir/"
done
