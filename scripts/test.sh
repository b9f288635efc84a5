#!/usr/bin/env bash
# On a clean checkout: installs what is missing (Mono, PostgreSQL, Xvfb), starts PostgreSQL with the
# database "etikettierung" (user postgres, password postgres), builds everything and runs the tests.
set -euo pipefail
cd "$(dirname "$0")/.."

need=()
command -v mono >/dev/null || need+=(mono-devel)
command -v pg_ctlcluster >/dev/null || need+=(postgresql)
command -v xvfb-run >/dev/null || need+=(xvfb xauth)
if [ ${#need[@]} -gt 0 ]; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${need[@]}" >/dev/null
fi

pg_ctlcluster 15 main start >/dev/null 2>&1 || true
su postgres -c "psql -qc \"ALTER USER postgres PASSWORD 'postgres'\""
su postgres -c "psql -lqt" | cut -d'|' -f1 | grep -qw etikettierung || su postgres -c "createdb etikettierung"

dotnet build -nologo -v q zenlera.Etikettierung.slnx

runner=~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe
xvfb-run -a mono "$runner" tests/zenlera.Etikettierung.Tests/bin/Debug/net48/zenlera.Etikettierung.Tests.dll | tee /tmp/etikettierung-tests.log
sed -nE 's/.*Total: ([0-9]+), Errors: ([0-9]+), Failed: ([0-9]+), Skipped: ([0-9]+).*/\1 \2 \3 \4/p' /tmp/etikettierung-tests.log \
    | awk '{ print $1 - $2 - $3 - $4 " passed, " $2 + $3 " failed, " $4 " skipped" }'
