#!/usr/bin/env bash
# Builds everything and runs the tests under Mono and Xvfb, in the test output folder (the code
# opens Fonts.txt, the library files and the wrapper DLLs by relative path).
set -euo pipefail
cd "$(dirname "$0")/.."

dotnet build ObleDex.slnx
packages="$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')"
runner="$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"

cd tests/ObleDex.Tests/bin/Debug/net48
set +e
timeout 1200 xvfb-run -a mono "$runner" ObleDex.Tests.dll -noshadow -xml results.xml | tee results.txt
status=${PIPESTATUS[0]}
set -e
# The summary line as "N passed, N failed".
grep -o 'Total: [0-9]*, Errors: [0-9]*, Failed: [0-9]*, Skipped: [0-9]*' results.txt | tail -1 |
    awk -F'[:,] *' '{ print ($2 - $4 - $6 - $8) " passed, " ($4 + $6) " failed, " $8 " skipped" }'
exit "$status"
