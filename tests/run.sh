#!/usr/bin/env bash
# Builds every part and runs all tests under Mono, with Xvfb as the display.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build tests/Tests.csproj -nologo -v q
dotnet build stubs/BingLocations/BingLocations.csproj -nologo -v q
dotnet build examples/ZuneFrameworkExample/ZuneFrameworkExample.csproj -nologo -v q
runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
xvfb-run -a -s "-screen 0 1280x1024x24" mono "$runner" tests/bin/Debug/net48/Tests.dll -parallel none -noshadow
