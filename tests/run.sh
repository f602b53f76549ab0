#!/usr/bin/env bash
# Builds the solution and runs the tests under Mono and Xvfb, installing what they need from
# Debian first (mono-complete, xvfb, postgresql). Ends with the line "N passed, N failed".
set -u
cd "$(dirname "$0")/.."
NEED=""
command -v mono >/dev/null || NEED="$NEED mono-complete"
command -v xvfb-run >/dev/null || NEED="$NEED xvfb xauth"
command -v pg_ctlcluster >/dev/null || NEED="$NEED postgresql"
if [ -n "$NEED" ]; then
  apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $NEED >/dev/null || exit 1
fi
pg_lsclusters -h | while read -r VER NAME _; do pg_ctlcluster "$VER" "$NAME" start 2>/dev/null; done
su postgres -c "psql -qtc \"SELECT 1 FROM pg_roles WHERE rolname='importcentre'\" | grep -q 1 || psql -qc \"CREATE ROLE importcentre LOGIN SUPERUSER PASSWORD 'importcentre'\"" || exit 1
for DB in munsoft:munpro vesta:vesta msdynamics:msdynamics nodynamics:; do
  su postgres -c "psql -qtc \"SELECT 1 FROM pg_database WHERE datname='${DB%%:*}'\" | grep -q 1 || createdb -O importcentre ${DB%%:*}" || exit 1
  [ -z "${DB#*:}" ] || PGPASSWORD=importcentre psql -q -v ON_ERROR_STOP=1 -h 127.0.0.1 -U importcentre -d "${DB%%:*}" -f "tests/data/${DB#*:}.sql" >/dev/null || exit 1
done

dotnet build ImportCentre.sln -c Release -v q -nologo -clp:ErrorsOnly || exit 1

PKGS=$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')
OUT=tests/bin/Release/net48
# The code logs to C:\Temp\LogFile.txt, which Mono resolves under the working folder.
mkdir -p "$OUT/C:/Temp"
cd "$OUT"
export MONO_IOMAP=all
export SYVOFEN_PROGRAMPATH="${SYVOFEN_PROGRAMPATH:-$(mktemp -d)/}"
xvfb-run -a mono "$PKGS/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe" Tests.dll -noshadow -xml results.xml | grep -v '^\s*at '
RC=${PIPESTATUS[0]}
TOTAL=$(grep -o 'total="[0-9]*"' results.xml | head -1 | tr -dc 0-9)
PASSED=$(grep -o 'passed="[0-9]*"' results.xml | head -1 | tr -dc 0-9)
echo "${PASSED:-0} passed, $(( ${TOTAL:-0} - ${PASSED:-0} )) failed"
exit $RC
