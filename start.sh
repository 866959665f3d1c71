#!/usr/bin/env bash
# Starts the plug-in as its host does, with the stand-ins in stubs/: builds if needed, starts the web
# service and relay stand-in on a local port, records the plug-in folder in the registry as the
# installer would, and runs the host stand-in, whose typed lines go to the plug-in. The stand-in
# server stops when the host ends.
#   ./start.sh [e-mail address]      (NI3_PORT picks the stand-in's port, 8080 by default)
set -eu
cd "$(dirname "$0")"
port=${NI3_PORT:-8080}
log=${TMPDIR:-/tmp}/NI3Server.log

dotnet build NI3.slnx -nologo -v quiet >"$log" || { cat "$log"; exit 1; }
plugin_dir=$PWD/BeldeRia.NI3.Plugin.MsgPlus/bin/Debug/net48

mono stubs/NI3Server/bin/Debug/net48/NI3Server.exe "$port" >"$log" 2>&1 &
server=$!
trap 'kill $server 2>/dev/null' EXIT
for _ in $(seq 50); do grep -q listening "$log" && break; sleep 0.1; done

csharp -e "Microsoft.Win32.Registry.SetValue(@\"HKEY_CURRENT_USER\\Software\\BeldeRia Technologies\\News Interceptor 3 Plugin for MsgPlus\", \"\", \"$plugin_dir\");"

export MONO_IOMAP=all http_proxy=http://127.0.0.1:$port
host=(mono stubs/PluginHost/bin/Debug/net48/PluginHost.exe "$@")
if [ -z "${DISPLAY:-}" ]; then xvfb-run -a "${host[@]}"; else "${host[@]}"; fi
