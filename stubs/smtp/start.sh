#!/usr/bin/env bash
# Stand-in for the program's mail server: installs smtp-server (package-lock.json), makes a key and a
# certificate for localhost (a subject of its own, so that cert-sync keeps no older one in its place),
# has Mono trust it (cert-sync --user), and starts server.js on 127.0.0.1.
# Messages land in work/mail. Does nothing that is already done.
set -e
here=$(cd "$(dirname "$0")" && pwd)
top=$(cd "$here/../.." && pwd)
export SMTP_PORT=${SMTP_PORT:-2525} MAIL_DIR=${MAIL_DIR:-$top/work/mail}
state=$top/work/smtp
mkdir -p "$MAIL_DIR" "$state"
[ -d "$here/node_modules" ] || (cd "$here" && npm ci --silent)

if ! (exec 3<>/dev/tcp/127.0.0.1/"$SMTP_PORT") 2>/dev/null; then
  if [ ! -f "$state/cert.pem" ]; then
    openssl req -x509 -newkey rsa:2048 -nodes -days 365 -subj "/CN=localhost/O=SMTP stand-in $(date +%s%N)" \
      -addext subjectAltName=DNS:localhost,IP:127.0.0.1 -keyout "$state/key.pem" -out "$state/cert.pem" 2>/dev/null
  fi
  cert-sync --user "$state/cert.pem" >/dev/null
  SMTP_KEY=$state/key.pem SMTP_CERT=$state/cert.pem nohup node "$here/server.js" >"$state/server.log" 2>&1 &
  for i in $(seq 30); do (exec 3<>/dev/tcp/127.0.0.1/"$SMTP_PORT") 2>/dev/null && break; sleep 0.5; done
fi
echo "SMTP stand-in: 127.0.0.1:$SMTP_PORT (messages in $MAIL_DIR)"
