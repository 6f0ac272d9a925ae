# Source this: installs and starts what the tests and the example need here (Debian's packages, MariaDB
# on 127.0.0.1 with the cloud database ch_data of stubs/CHTS/schema.sql, and Xvfb on DISPLAY :99).
stubs=$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)
if ! command -v mono socat Xvfb xdotool mysqld >/dev/null; then
  apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-devel \
    libmono-system-windows-forms4.0-cil libsqlite3-0 mariadb-server xvfb xdotool socat gcc fonts-wqy-microhei >/dev/null
fi
service mariadb start >/dev/null
mysql -e "CREATE DATABASE IF NOT EXISTS ch_data; CREATE USER IF NOT EXISTS 'ch'@'127.0.0.1' IDENTIFIED BY 'ch';
  GRANT ALL ON ch_data.* TO 'ch'@'127.0.0.1';"
mysql ch_data <"$stubs/CHTS/schema.sql"
export DISPLAY=:99
[ -e /tmp/.X11-unix/X99 ] || { Xvfb :99 -screen 0 1024x768x24 >/dev/null 2>&1 & sleep 1; }
