#!/usr/bin/env bash
# Sets up this machine (Debian, as root) for the back end, as its installer would on Windows:
# Mono, MariaDB with the project's database and tables, Xvfb, the registry value AppPath, and the POP3 and SMTP servers.
# Safe to run again.
set -euo pipefail
cd "$(dirname "$0")/.."

if ! command -v mono >/dev/null || ! command -v mariadb >/dev/null || ! command -v xvfb-run >/dev/null || ! command -v dovecot >/dev/null \
    || ! /usr/bin/python3 -c 'import aiosmtpd' 2>/dev/null; then
    apt-get update -q
    DEBIAN_FRONTEND=noninteractive apt-get install -y -q mono-complete mariadb-server xvfb dovecot-pop3d python3-aiosmtpd
fi

if ! mariadb-admin ping >/dev/null 2>&1; then
    service mariadb start
fi
mariadb <<'SQL'
CREATE DATABASE IF NOT EXISTS email DEFAULT CHARSET utf8mb4;
CREATE USER IF NOT EXISTS 'email'@'localhost' IDENTIFIED BY 'email';
GRANT ALL ON email.* TO 'email'@'localhost';
SQL
mariadb email < src/email.sql

# The installer's registry value: the folder that holds RENROVEL-ChatWeb.
app_path=/var/lib/bradefen/
mkdir -p "$app_path"
csharp -e 'Microsoft.Win32.Registry.SetValue(Environment.Is64BitOperatingSystem ? @"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\BradeFen" : @"HKEY_LOCAL_MACHINE\SOFTWARE\BradeFen", "AppPath", "'"$app_path"'");'

# The POP3 server and its one Maildir (stubs/dovecot.conf); the SMTP server delivers every mail into that Maildir.
mkdir -p /var/lib/bradefen-mail/new /var/lib/bradefen-mail/cur /var/lib/bradefen-mail/tmp
chown -R nobody:nogroup /var/lib/bradefen-mail
if ! pgrep -x dovecot >/dev/null; then
    dovecot -c "$PWD/stubs/dovecot.conf"
fi
if ! pgrep -f 'aiosmtpd -n -l 127.0.0.1:25' >/dev/null; then
    nohup /usr/bin/python3 -m aiosmtpd -n -l 127.0.0.1:25 -c aiosmtpd.handlers.Mailbox /var/lib/bradefen-mail \
        </dev/null >/var/log/aiosmtpd-email.log 2>&1 &
fi
