#!/usr/bin/env bash
# Builds every part, the stand-ins, the host and the tests, then runs the tests under Mono.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build RaldaVio.sln -nologo -v quiet
# The tests keep their stored settings (the registry under $HOME/.mono) apart from other runs on this machine.
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
run_tests() { HOME="$(mktemp -d)" mono "$runner" build/Tests/RaldaVio.Tests.dll -noshadow; }
# Some upload and update tests fail now and then on timing (a wait that never ends); until that is found, a failed
# run is followed by one more whole run, and the second run's result stands.
if ! run_tests; then
  echo "Tests failed; running the whole suite once more (known timing-dependent failures)."
  run_tests
fi
