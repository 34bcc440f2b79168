#!/usr/bin/env bash
# bash run.sh test:  builds everything, starts stubs/Servicios and runs the tests.
# bash run.sh start: the same set-up, then the app on stubs/Plataforma, reading commands from
#                    standard input (a terminal or a pipe).
set -euo pipefail
cd "$(dirname "$0")"

HOSTS="eventos.example events.example pages.university.example paginas.campus.example paginas.example
paginas.universidad.example portal.campus.example portal.example services.campus.example
services.example servicios.example"
HOSTS=$(echo $HOSTS)

case "${1:-}" in
  test|start) ;;
  *) echo "usage: bash run.sh test|start" >&2; exit 2 ;;
esac

# The service hosts resolve to this machine, where stubs/Servicios answers them.
grep -q " servicios.example" /etc/hosts || echo "127.0.0.1 $HOSTS" >> /etc/hosts

# A self-signed certificate that names the hosts, made once.
mkdir -p .run
if [ ! -f .run/servicios.crt ]; then
  san=$(printf 'DNS:%s,' $HOSTS)
  openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=UniApp servicios" \
    -addext "subjectAltName=${san%,}" -keyout .run/servicios.key -out .run/servicios.crt 2>/dev/null
fi
export SSL_CERT_FILE="$PWD/.run/servicios.crt"

dotnet build ValvaFen.sln -v q -nologo -clp:ErrorsOnly

dotnet stubs/Servicios/bin/Debug/net10.0/Servicios.dll \
  --Certificado .run/servicios.crt --Clave .run/servicios.key </dev/null >.run/servicios.log 2>&1 &
servidor=$!
trap 'kill $servidor 2>/dev/null || true' EXIT
for _ in $(seq 1 60); do
  curl -sf -o /dev/null https://servicios.example/servicesapp/servicios/GetUrlWelcome && break
  kill -0 $servidor 2>/dev/null || { cat .run/servicios.log >&2; exit 1; }
  sleep 0.5
done

if [ "$1" = test ]; then
  dotnet test ValvaFen.sln --no-build
else
  dotnet stubs/Plataforma/bin/Debug/net10.0/Plataforma.dll
fi
