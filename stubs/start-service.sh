#!/usr/bin/env bash
# Starts ECM for VMEX on this machine with what it needs from stubs/: a PostgreSQL cluster migrated
# by the PostgreSQL migrations bundle, the EM API replacement (stubs/EmApi), and a local CA with a
# device certificate and the EM API client certificate, all made at run time under $ECM_RUN
# (default /tmp/ecm-run).
# The service listens on http://127.0.0.1:$ECM_PORT (default 5000); devices reach it as through the
# on-prem proxy (see README). Stops the EM API replacement when the service stops.
set -euo pipefail
cd "$(dirname "$0")/.."
RUN=${ECM_RUN:-/tmp/ecm-run}
PGPORT=${ECM_PGPORT:-55440}
EMAPI_PORT=${ECM_EMAPI_PORT:-5080}
PORT=${ECM_PORT:-5000}
mkdir -p "$RUN"

PGBIN=$(ls -d /usr/lib/postgresql/*/bin 2>/dev/null | sort -V | tail -n 1 || true)
if [ -z "$PGBIN" ]; then
  apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq postgresql >/dev/null
  PGBIN=$(ls -d /usr/lib/postgresql/*/bin | sort -V | tail -n 1)
fi
if [ ! -d "$RUN/pg/data" ]; then
  mkdir -p "$RUN/pg" && chown postgres "$RUN/pg"
  runuser -u postgres -- "$PGBIN/initdb" -D "$RUN/pg/data" -U postgres -A trust >/dev/null
fi
runuser -u postgres -- "$PGBIN/pg_ctl" -D "$RUN/pg/data" status >/dev/null 2>&1 ||
  runuser -u postgres -- "$PGBIN/pg_ctl" -D "$RUN/pg/data" -o "-p $PGPORT -k $RUN/pg -c listen_addresses=127.0.0.1" -l "$RUN/pg/log" -w start >/dev/null
psql -h 127.0.0.1 -p "$PGPORT" -U postgres -tAc "select 1 from pg_database where datname = 'ecm'" | grep -q 1 ||
  psql -h 127.0.0.1 -p "$PGPORT" -U postgres -qc "create database ecm"
CONNECTION="Host=127.0.0.1;Port=$PGPORT;Database=ecm;Username=postgres"

dotnet build ECM.slnx -v q -nologo
dotnet run --no-build --project PELRAVEL.EL.EncryptedContentManagement.Persistence.PostgreSql.MigrationsBundle -- --connection "$CONNECTION"

# Certificates: a local CA, a device certificate it signs, and the EM API client certificate (PFX).
if [ ! -f "$RUN/ca.crt" ]; then
  openssl req -x509 -newkey rsa:2048 -nodes -keyout "$RUN/ca.key" -out "$RUN/ca.crt" -days 365 -subj "/CN=ECM Local CA" \
    -addext "basicConstraints=critical,CA:TRUE" -addext "keyUsage=critical,keyCertSign,cRLSign" 2>/dev/null
  for name in device emapi-client; do
    openssl req -newkey rsa:2048 -nodes -keyout "$RUN/$name.key" -out "$RUN/$name.csr" -subj "/CN=$name" 2>/dev/null
    openssl x509 -req -in "$RUN/$name.csr" -CA "$RUN/ca.crt" -CAkey "$RUN/ca.key" -CAcreateserial -days 365 \
      -extfile <(printf "extendedKeyUsage=clientAuth\nkeyUsage=critical,digitalSignature,keyEncipherment") -out "$RUN/$name.crt" 2>/dev/null
  done
  openssl pkcs12 -export -in "$RUN/emapi-client.crt" -inkey "$RUN/emapi-client.key" -passout pass:emapi -out "$RUN/emapi-client.pfx"
  openssl rand -base64 32 > "$RUN/encryption.key"
fi

export DatabaseConfiguration__UsePostgreSql=true
export DatabaseConfiguration__ConnectionString="$CONNECTION"
export EmapiClientSettings__ApiBaseUrl="http://127.0.0.1:$EMAPI_PORT"
export EmapiClientSettings__ClientCertificateBase64="$(base64 -w0 "$RUN/emapi-client.pfx")"
export EmapiClientSettings__ClientCertificatePassword=emapi
export Security__CertificateAuthorities="$(openssl x509 -in "$RUN/ca.crt" -outform DER | base64 -w0)"
export CryptographySettings__EncryptionKey="$(cat "$RUN/encryption.key")"
export Infrastructure__LocalStorageSettings__DataPath="$RUN/data"
export Logger__FileConfiguration__Path="$RUN/logs/ecm_"

dotnet run --no-build --project stubs/EmApi -- --urls "http://127.0.0.1:$EMAPI_PORT" --DataPath "$RUN/emapi" > "$RUN/emapi.log" 2>&1 &
EMAPI_PID=$!
trap 'kill $EMAPI_PID 2>/dev/null || true' EXIT

cd PELRAVEL.EL.EncryptedContentManagement.VMEX/bin/Debug/net10.0
ASPNETCORE_URLS="http://127.0.0.1:$PORT" dotnet PELRAVEL.EL.EncryptedContentManagement.VMEX.dll
