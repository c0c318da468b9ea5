#!/usr/bin/env bash
# Builds every part, the stand-ins, the host and the tests, then runs the tests under Mono.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build RaldaVio.sln -nologo -v quiet
# The tests keep their stored settings (the registry under $HOME/.mono) apart from other runs on this machine.
HOME="$(mktemp -d)" mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" build/Tests/RaldaVio.Tests.dll -noshadow
