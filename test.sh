#!/usr/bin/env bash
# Builds the suite, starts stubs/ApiServer on 127.0.0.1, runs the tests under Mono and ends with
# "N passed, N failed". Exits non-zero when anything fails.
set -u
cd "$(dirname "$0")"
if ! command -v mono >/dev/null; then
    apt-get update && DEBIAN_FRONTEND=noninteractive apt-get install -y --no-install-recommends mono-complete || exit 1
fi
dotnet build SolriVanSuite.slnx -c Release -v q -nologo || exit 1

data=$(mktemp -d)
mkdir -p "$data/assemblies" "$data/buildings" "$data/designs/SDS2"
cp stubs/SampleSchedule/bin/Release/net48/SampleSchedule.dll "$data/assemblies/1001.dll"
cp tests/data/Api/building-11.json "$data/buildings/11.json" 2>/dev/null
cp tests/data/Api/7_V2.spd "$data/designs/SDS2/" 2>/dev/null

port=${API_PORT:-5087}
export MONO_IOMAP=all ROUNDTRIP_API_URI="http://127.0.0.1:$port" ELLEVEX_API_URI="http://127.0.0.1:$port"
mono stubs/ApiServer/bin/Release/net48/ApiServer.exe "http://127.0.0.1:$port/" "$data" &
server=$!
for _ in $(seq 50); do
    curl -s -o /dev/null "http://127.0.0.1:$port/" && break
    sleep 0.2
done

runner=$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')xunit.runner.console/2.9.3/tools/net452/xunit.console.exe
results=$(mktemp)
mono "$runner" tests/bin/Release/net48/Tests.exe -noshadow -nologo -xml "$results"
rc=$?
kill "$server"
rm -rf "$data"

total=$(grep -o 'total="[0-9]*"' "$results" | head -1 | grep -o '[0-9]*')
failed=$(grep -o 'failed="[0-9]*"' "$results" | head -1 | grep -o '[0-9]*')
errors=$(grep -o 'errors="[0-9]*"' "$results" | head -1 | grep -o '[0-9]*')
skipped=$(grep -o 'skipped="[0-9]*"' "$results" | head -1 | grep -o '[0-9]*')
echo "$((${total:-0} - ${failed:-0} - ${skipped:-0})) passed, $((${failed:-0} + ${errors:-0})) failed"
[ "$rc" -eq 0 ] && [ "${total:-0}" -gt 0 ]
