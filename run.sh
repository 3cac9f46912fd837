#!/usr/bin/env bash
# Starts FileInspection the way its scheduler does, on this machine: builds it when needed, starts the
# stand-ins (stubs/), creates the work folders, loads the sample settings where none are yet, and runs
# the exe under Xvfb. It reads Log/InspectionLog_<date>.txt beside the exe afterwards.
set -e
top=$(cd "$(dirname "$0")" && pwd)
work=$top/work
bin=$top/src/bin/Debug/net48
[ -f "$bin/FileInspection.exe" ] || dotnet build "$top/src" -nologo -v q
mkdir -p "$work"/{receive,import,nonfwhc,inspected,periodrejecteddiff,periodrejectedold,receivefinal,mailer,rejected,template,inactive,incompletesets,closingstock,otherfiles,blankfiles,mailuploaded,backuptxt,verified,wholefile}

if [ "$1" = client ]; then
  # a distributor's machine: no database, IMPORTAT=CLIENT, DistSettings.xml (encrypted by the first run)
  mkdir -p "$work/client"
  cp "$bin"/*.exe "$bin"/*.dll "$work/client/"
  sed 's|key="ConnectionString" value="[^"]*"|key="ConnectionString" value=""|' "$bin/FileInspection.exe.config" > "$work/client/FileInspection.exe.config"
  [ -f "$work/client/TORVOLOR_Settings.xml" ] || sed "s|@WORK@|$work|g; s|<IMPORTAT>SERVER<|<IMPORTAT>CLIENT<|" "$top/src/TORVOLOR_Settings.xml" > "$work/client/TORVOLOR_Settings.xml"
  [ -f "$work/client/DistSettings.xml" ] || sed "s|@WORK@|$work|g" "$top/src/DistSettings.xml" > "$work/client/DistSettings.xml"
  bin=$work/client
else
  bash "$top/stubs/sqlserver/start.sh"
  bash "$top/stubs/smtp/start.sh"
  { echo "SET @work='$work', @exe='$bin';"; cat "$top/db/settings.sql"; } |
    mariadb --socket="${MARIADB_DATA:-$work/mariadb}/mysqld.sock" -uroot fileinspection
  [ -f "$bin/TORVOLOR_Settings.xml" ] || sed "s|@WORK@|$work|g" "$top/src/TORVOLOR_Settings.xml" > "$bin/TORVOLOR_Settings.xml"
fi

# Mono's runtime under the program's name: RunningInstance finds a running copy by that name
[ -x "$bin/FileInspection" ] || cp "$(readlink -f "$(command -v mono)")" "$bin/FileInspection"
cd "$bin"
xvfb-run -a ./FileInspection FileInspection.exe
tail -n 30 "$bin/Log/InspectionLog_$(date +%Y%m%d).txt"
