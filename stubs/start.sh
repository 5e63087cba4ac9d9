#!/usr/bin/env bash
# Starts the stand-ins in the background: DynamoDB (dynalite, seeded), the NAS web API and the GitHub API.
# Pids and logs go to stubs/.run/; stand-ins already running are left alone. Stop them with stubs/stop.sh.
set -euo pipefail
cd "$(dirname "$0")"
mkdir -p .run
[ -d dynamodb/node_modules ] || (cd dynamodb && npm ci --no-audit --no-fund)
for name in dynamodb nas github; do
  pid=.run/$name.pid
  if [ -f $pid ] && kill -0 "$(cat $pid)" 2>/dev/null; then echo "$name already running (pid $(cat $pid))"; continue; fi
  nohup node $name/server.js > .run/$name.log 2>&1 &
  echo $! > $pid
  for _ in $(seq 50); do [ -s .run/$name.log ] || ! kill -0 "$(cat $pid)" 2>/dev/null && break; sleep 0.2; done
  sleep 0.3
  kill -0 "$(cat $pid)" 2>/dev/null || { echo "$name did not start:"; cat .run/$name.log; rm -f $pid; exit 1; }
  head -1 .run/$name.log
done
echo "Program settings: AWS_ENDPOINT_URL_DYNAMODB=http://127.0.0.1:${DYNAMODB_PORT:-4567} CENTURION_GITHUB_URL=http://127.0.0.1:${GITHUB_PORT:-4568}/"
