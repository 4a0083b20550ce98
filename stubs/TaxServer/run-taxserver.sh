#!/usr/bin/env bash
# Starts the tax-server stand-in by hand on 127.0.0.1:${1:-8088} with the data file ${2:-TaxServerData.xml}
# (needs a build: dotnet build stubs/Stubs.csproj). Point the program at it with the setting
# TaxServerUrl = http://127.0.0.1:8088/ in Settings.xml. Runs until stopped (kill or Ctrl+C).
here="$(cd "$(dirname "$0")" && pwd)"
port="${1:-8088}"
data="$(readlink -f "${2:-$here/TaxServerData.xml}")"
dll=$(ls -t "$here"/../bin/*/Stubs.dll | head -1)
exec csharp -r:"$dll" -r:System.Xml -e "var s = new Stubs.TaxServer.TaxServer(\"$data\", $port); s.Start(); System.Console.WriteLine(\"tax server on \" + s.Url); System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);" < /dev/null
