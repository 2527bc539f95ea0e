#!/usr/bin/env bash
# Builds the library with its stand-ins and runs it as a 32-bit process under Mono:
#   bash build.sh test              builds and runs the tests
#   bash build.sh example PAGE.html builds and runs the example on an HTML file
# The first run installs what it needs (Mono's class libraries, the 32-bit C compiler and C
# libraries, the 32-bit Mono runtime); later runs find them and install nothing.
set -euo pipefail
cd "$(dirname "$0")"
export DOTNET_CLI_TELEMETRY_OPTOUT=1 DOTNET_NOLOGO=1

case "$(dpkg --print-architecture)" in
  arm64|armhf) a32=armhf; cc=arm-linux-gnueabihf-gcc; ccpackage=gcc-arm-linux-gnueabihf ;;
  *) a32=i386; cc=i686-linux-gnu-gcc; ccpackage=gcc-i686-linux-gnu ;;
esac
libs="libc6:$a32 libgcc-s1:$a32 zlib1g:$a32 libgssapi-krb5-2:$a32"
if [ ! -f /usr/lib/mono/4.5/mscorlib.dll ] || ! command -v "$cc" >/dev/null || ! dpkg -s $libs >/dev/null 2>&1; then
  dpkg --add-architecture "$a32"
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-devel "$ccpackage" $libs >/dev/null
fi
runtime=/opt/mono32-$a32
if [ ! -x "$runtime/root/usr/bin/mono-sgen" ]; then
  rm -rf "$runtime" && mkdir -p "$runtime"
  (cd "$runtime" && apt-get download -qq -o APT::Sandbox::User=root mono-runtime-sgen:"$a32" mono-runtime-common:"$a32" &&
    for d in *.deb; do dpkg-deb -x "$d" root; done)
  sed "s#\$mono_libdir#$runtime/root/usr/lib#" "$runtime/root/etc/mono/config" > "$runtime/config"
fi

out=$PWD/out
project=tests/HtmlFilter.Tests.csproj
[ "${1:-test}" = example ] && project=example/Example.csproj
dotnet build "$project" -c Release -o "$out" -nologo -v q -clp:ErrorsOnly
for stub in stubs/*.c; do
  "$cc" -shared -fPIC -O2 -o "$out/lib$(basename "$stub" .c).so" "$stub"
done
mono32() { MONO_CONFIG="$runtime/config" LD_LIBRARY_PATH="$out" "$runtime/root/usr/bin/mono-sgen" "$@"; }

case "${1:-test}" in
  test) mono32 "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
          "$out/HtmlFilter.Tests.dll" -noshadow ;;
  example) mono32 "$out/Example.exe" "$2" ;;
  *) echo "usage: bash build.sh test | bash build.sh example PAGE.html" >&2; exit 2 ;;
esac
