#!/usr/bin/env bash
# Points the host names that the code and the seeded data use at this machine, and makes and
# trusts (for .NET and for Mono) the self-signed certificate of the services' stand-in. Idempotent.
set -euo pipefail
cartella=$(cd "$(dirname "$0")" && pwd)/certs
hosts="services.example heartbeat.example vendor.example www.vendor.example cloud01.example cloud02.example cloud03.example cloud04.example dc01.example dc03.example dc04.example"
grep -q "PelmeVik stand-in" /etc/hosts || echo "127.0.0.1 $hosts # PelmeVik stand-in" >> /etc/hosts
if [ ! -f "$cartella/stub.pfx" ]; then
    mkdir -p "$cartella"
    san=$(printf 'DNS:%s,' $hosts)
    openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=PelmeVik stand-in" \
        -addext "subjectAltName=${san%,}" -addext "basicConstraints=critical,CA:TRUE" \
        -keyout "$cartella/stub.key" -out "$cartella/stub.crt" 2>/dev/null
    openssl pkcs12 -export -in "$cartella/stub.crt" -inkey "$cartella/stub.key" -out "$cartella/stub.pfx" -passout pass:
fi
if ! cmp -s "$cartella/stub.crt" /usr/local/share/ca-certificates/pelmevik-stub.crt; then
    cp "$cartella/stub.crt" /usr/local/share/ca-certificates/pelmevik-stub.crt
    update-ca-certificates >/dev/null 2>&1
    cert-sync /etc/ssl/certs/ca-certificates.crt >/dev/null
fi
