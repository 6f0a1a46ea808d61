#!/usr/bin/env bash
# Stand-in setup for the VNG server used off Windows: makes a self-signed certificate for
# `localhost` (PEM, for vng.py) under $VAPP2_STUB_DIR/vng and puts it in Mono's user trust store
# with `cert-sync --user`, so the client's certificate check passes. Safe to run again: an
# existing certificate that is still valid is kept, and importing it again changes nothing.
set -euo pipefail
dir="${VAPP2_STUB_DIR:-$HOME/.vapp2-stubs}/vng"
mkdir -p "$dir"
cert="$dir/localhost.pem" key="$dir/localhost.key"
if ! [ -s "$cert" ] || ! [ -s "$key" ] || ! openssl x509 -in "$cert" -noout -checkend 86400 >/dev/null; then
  openssl req -x509 -newkey rsa:2048 -sha256 -nodes -days 3650 -subj "/CN=localhost" \
    -addext "subjectAltName=DNS:localhost,IP:127.0.0.1,IP:::1" \
    -keyout "$key" -out "$cert" 2>/dev/null
fi
cert-sync --quiet --user "$cert"
echo "$cert"
