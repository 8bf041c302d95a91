#!/usr/bin/env bash
# Builds the solution, then runs each test class in a test process of its own: the program's services, its
# sign-in locks and its profile folders are process-wide, so classes that sign users in must not share a process.
set -u
cd "$(dirname "$0")/.."
dotnet build PelneBex.sln || exit 1
rc=0
for file in tests/PelneBex.Tests/*Tests.cs; do
  class=$(basename "$file" .cs)
  TMPDIR=$(mktemp -d) dotnet test tests/PelneBex.Tests/PelneBex.Tests.csproj --no-build \
    --filter "FullyQualifiedName~PelneBex.Tests.$class." || rc=1
done
exit $rc
