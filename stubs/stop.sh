#!/usr/bin/env bash
# Stops the stand-ins that stubs/start.sh started, by the pids it wrote to stubs/.run/.
cd "$(dirname "$0")"
for pid in .run/*.pid; do
  [ -f "$pid" ] || continue
  kill "$(cat "$pid")" 2>/dev/null && echo "stopped $(basename "$pid" .pid)"
  rm -f "$pid"
done
