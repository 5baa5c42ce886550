#!/bin/bash
# Starts the server stand-ins (servers.py) and points the host names the product names at this machine.
# Idempotent: run it again to restart them. State (TLS files, FTP folders, mails) is kept in
# $RALRALIO_STUBS_DIR (default /var/lib/ralralio-stubs); the servers' output goes to servers.log there.
set -e
here=$(cd "$(dirname "$0")" && pwd)
state=${RALRALIO_STUBS_DIR:-/var/lib/ralralio-stubs}
names="license-server.example update.updates.example error.updates.example error.ralralio.example smtp.gmail.com"
mkdir -p "$state/tls"

# Host names: one hosts-file entry.
grep -q "license-server.example" /etc/hosts || echo "127.0.0.1 $names" >> /etc/hosts

# TLS: a local CA signs one server certificate for all the names; the CA goes into the system's and Mono's trust.
if [ ! -f "$state/tls/server.pem" ]; then
  cd "$state/tls"
  openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=RALRALIO stand-in CA" \
    -keyout ca.key -out ca.crt 2>/dev/null
  openssl req -newkey rsa:2048 -nodes -subj "/CN=license-server.example" -keyout server.key -out server.csr 2>/dev/null
  printf "subjectAltName=%s\n" "$(echo $names | sed 's/\([^ ]*\)/DNS:\1/g; s/ /,/g')" > san.ext
  openssl x509 -req -in server.csr -CA ca.crt -CAkey ca.key -CAcreateserial -days 3650 -extfile san.ext \
    -out server.crt 2>/dev/null
  cat server.crt server.key > server.pem
  cd - >/dev/null
fi
if ! cmp -s "$state/tls/ca.crt" /usr/local/share/ca-certificates/ralralio-stand-in-ca.crt; then
  cp "$state/tls/ca.crt" /usr/local/share/ca-certificates/ralralio-stand-in-ca.crt
  update-ca-certificates >/dev/null 2>&1
  cert-sync /etc/ssl/certs/ca-certificates.crt >/dev/null 2>&1 || true
fi

# The servers: one process, restarted.
if [ -f "$state/servers.pid" ]; then kill "$(cat "$state/servers.pid")" 2>/dev/null || true; sleep 1; fi
nohup /usr/bin/python3 "$here/servers.py" "$state" > "$state/servers.log" 2>&1 &
echo $! > "$state/servers.pid"
for i in $(seq 50); do
  if grep -q "^mail:" "$state/servers.log" && (echo > /dev/tcp/127.0.0.1/21) 2>/dev/null; then break; fi
  sleep 0.2
done
grep -E "^(FTPS user|mail:)" "$state/servers.log"
echo "licence server: http://license-server.example/api/license/ (always refuses)"
echo "logs: $state/servers.log"
