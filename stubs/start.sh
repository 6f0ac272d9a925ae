# Source this: installs and starts what the tests and the example need here (Debian's packages, MariaDB
# on 127.0.0.1 with the cloud database ch_data of stubs/CHTS/schema.sql, Xvfb on DISPLAY :99, and the
# virtual serial cable of stubs/serial: ends $CABLE_PC and $CABLE_BOARD, for a Mono run with $SERIAL_PRELOAD).
stubs=$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)
if ! command -v mono socat Xvfb xdotool mysqld >/dev/null; then
  apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-devel \
    libmono-system-windows-forms4.0-cil libsqlite3-0 mariadb-server xvfb xdotool socat gcc fonts-wqy-microhei >/dev/null
fi
service mariadb start >/dev/null 2>&1
mysql -e "CREATE DATABASE IF NOT EXISTS ch_data; CREATE USER IF NOT EXISTS 'ch'@'127.0.0.1' IDENTIFIED BY 'ch';
  GRANT ALL ON ch_data.* TO 'ch'@'127.0.0.1';"
mysql ch_data <"$stubs/CHTS/schema.sql"
export DISPLAY=:99
if ! xdotool getdisplaygeometry >/dev/null 2>&1; then
  rm -f /tmp/.X99-lock /tmp/.X11-unix/X99   # left by a server that no longer runs
  # -noreset: a server that resets when its last client leaves refuses a client that connects meanwhile
  Xvfb :99 -noreset -screen 0 1024x768x24 >/dev/null 2>&1 &
  for i in $(seq 50); do xdotool getdisplaygeometry >/dev/null 2>&1 && break; sleep 0.2; done
fi
export CABLE_PC=/tmp/bp_cable/pc CABLE_BOARD=/tmp/bp_cable/board SERIAL_PRELOAD=/tmp/bp_cable/modemlines.so
mkdir -p /tmp/bp_cable
gcc -shared -fPIC -o $SERIAL_PRELOAD "$stubs/serial/modemlines.c" -ldl
if ! pgrep -f link=$CABLE_PC >/dev/null; then
  rm -f $CABLE_PC $CABLE_BOARD
  socat pty,raw,echo=0,link=$CABLE_PC pty,raw,echo=0,link=$CABLE_BOARD >/dev/null 2>&1 &
  for i in $(seq 50); do [ -e $CABLE_PC ] && [ -e $CABLE_BOARD ] && break; sleep 0.2; done
fi
