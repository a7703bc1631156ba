#!/usr/bin/env bash
# Installs what the build and the tests need (Debian packages), builds every part and runs all tests under Mono.
set -euo pipefail
cd "$(dirname "$0")/.."
export DEBIAN_FRONTEND=noninteractive MONO_IOMAP=all
PACKAGES="mono-devel xvfb xauth libx11-6 libxtst6 python3-aiosmtpd openssl gcc nginx mono-fastcgi-server4"
missing=$(for p in $PACKAGES; do dpkg -s "$p" >/dev/null 2>&1 || echo "$p"; done; command -v npm >/dev/null || echo "nodejs npm")
if [ -n "$missing" ]; then
  apt-get update -qq && apt-get install -y -qq $missing >/dev/null
fi
dotnet build Backend.slnx -nologo -v q -clp:ErrorsOnly
runner=~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe
set +e
xvfb-run -a mono "$runner" tests/bin/Debug/Backend.Tests.dll -noshadow -xml tests/bin/results.xml "$@"
code=$?
set -e
if [ -f tests/bin/results.xml ]; then
  python3 - <<'PY'
import xml.etree.ElementTree as ET
a = ET.parse("tests/bin/results.xml").getroot().find("assembly")
total, failed, errors, skipped = (int(a.get(k, 0)) for k in ("total", "failed", "errors", "skipped"))
print(f"xunit: {total - failed - skipped} passed, {failed + errors} failed, {skipped} skipped")
PY
fi
exit $code
