#!/bin/bash
# Builds everything and runs the tests under Xvfb. Each test class that opens the game's window (one SDL
# surface and the game's singletons per process), and the lobby server whose threads outlive its test, runs in a
# test host of its own; the rest run together.
# The last line is "N passed, N failed".
cd "$(dirname "$0")/.."
export MONO_IOMAP=all SDL_AUDIODRIVER=dummy
dotnet build Cricket.sln -v q -clp:NoSummary || exit 1
WINDOWED="LobbyServerTests GameStartTests MatchJobsTests CompetitionJobsTests ScreenJobsTests DeliveryLoopTests OnlineProfileTests SettingsJobsTests"
log=$(mktemp)
broken=0
# A run that ends without its summary (a crash, or stopped after 30 minutes) counts as one failure.
run() {
  out=$(mktemp)
  timeout 1800 xvfb-run -a -s "-screen 0 1280x1024x24 -noreset" dotnet test tests/Cricket.Tests/Cricket.Tests.csproj --no-build --filter "$1" 2>&1 | tee "$out"
  cat "$out" >> "$log"
  grep -qE '^(Passed|Failed|Skipped)! |No test matches' "$out" || broken=$((broken + 1))
}
rest=""
for c in $WINDOWED; do
  rest="$rest&FullyQualifiedName!~Cricket.Tests.$c"
  run "FullyQualifiedName~Cricket.Tests.$c"
done
run "${rest#&}"
passed=$(grep -oE 'Passed: +[0-9]+' "$log" | awk '{n+=$2} END {print n+0}')
failed=$(grep -oE 'Failed: +[0-9]+' "$log" | awk '{n+=$2} END {print n+0}')
echo "$passed passed, $((failed + broken)) failed"
[ "$failed" -eq 0 ] && [ "$broken" -eq 0 ] && [ "$passed" -gt 0 ]
