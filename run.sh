#!/bin/bash
# Starts AldeTor_RW (rw) or the library's example (example) under Mono on the sample tablet of
# stubs/sample: on the first start its machine file and registry store are copied into run/, so
# the tracked sample never changes and each start sees what the one before wrote (rm -rf run to
# begin again). Build first (see README.md).
set -e
cd "$(dirname "$0")"
case "$1" in
  rw) exe=004_AldeTorRW/bin/Debug/net48/AldeTor_RW.exe ;;
  example) exe=001_AldeTor/example/bin/Debug/net48/AldeTor_Example.exe ;;
  *) echo "usage: ./run.sh rw|example [ARGUMENTS...]"; exit 2 ;;
esac
shift
[ -d run ] || { mkdir run; cp -r stubs/sample/. run/; }
cd run
export MONO_REGISTRY_PATH="$PWD/registry" HMAPI_MACHINE_FILE="$PWD/PM521.machine"
export MONO_TRACE_LISTENER=Console.Out MONO_IOMAP=all
exec mono "../$exe" "$@"
