#!/usr/bin/env bash
# Starts HelpDesk on Mono behind nginx at http://127.0.0.1:8080/ with its stand-ins (SQL Server, Active
# Directory, SMTP); the run state goes in var/. "./start.sh" serves until Ctrl-C; "./start.sh test" starts
# on a fresh var/test, runs the tests and stops. Only the processes that it started are ended.
set -euo pipefail
root=$(cd "$(dirname "$0")" && pwd)
cd "$root"
mode=${1:-serve}
var=$root/var
if [ "$mode" = test ]; then var=$root/var/test; rm -rf "$var"; fi
rm -f "$var/pids"
mkdir -p "$var/ldap" "$var/logs"

missing=""
for package in mono-complete mono-fastcgi-server4 nginx-light slapd python3-aiosmtpd libmono-sqlite4.0-cil; do
    dpkg -s "$package" >/dev/null 2>&1 || missing="$missing $package"
done
if [ -n "$missing" ]; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y $missing
fi

for project in src/HelpDesk.csproj stubs/signin/HelpDesk.SignIn.csproj stubs/sqlserver/SqlServerStandIn.csproj; do
    dotnet build "$project" -nologo -v quiet
done

pids=()
stop() {
    for pid in "${pids[@]}"; do kill "$pid" 2>/dev/null || true; done
    wait 2>/dev/null || true
}
trap stop EXIT
trap 'exit 130' INT TERM

run() { # run NAME COMMAND...: starts it in the background and records its id
    local name=$1; shift
    "$@" >"$var/logs/$name.log" 2>&1 &
    pids+=($!)
    echo "$name $!" >>"$var/pids"
}

wait_port() {
    for _ in $(seq 1 120); do
        (echo >"/dev/tcp/127.0.0.1/$1") 2>/dev/null && return 0
        sleep 0.5
    done
    echo "nothing listens on port $1; see $var/logs" >&2
    exit 1
}

run sqlserver mono stubs/sqlserver/bin/SqlServerStandIn.exe 1433 "$var/helpdesk.db" src/App_Data/helpdesk.sql
wait_port 1433

sed -e "s#@STUBS@#$root/stubs#; s#@VAR@#$var#" stubs/ldap/slapd.conf >"$var/slapd.conf"
if [ ! -e "$var/ldap/data.mdb" ]; then slapadd -f "$var/slapd.conf" -l stubs/ldap/users.ldif; fi
run slapd /usr/sbin/slapd -d 0 -f "$var/slapd.conf" -h "ldap://127.0.0.1:389/"
wait_port 389

run smtp /usr/bin/python3 -m aiosmtpd -n -l 127.0.0.1:2525 -c aiosmtpd.handlers.Mailbox "$var/mail"
wait_port 2525

run fastcgi fastcgi-mono-server4 "/applications=/:$root/src" /socket=tcp:127.0.0.1:9000
wait_port 9000

cat >"$var/nginx.conf" <<NGINX
user root;
worker_processes 1;
pid $var/nginx.pid;
error_log $var/logs/nginx-error.log;
events { worker_connections 64; }
http {
    access_log $var/logs/nginx-access.log;
    client_body_temp_path $var/nginx-body;
    fastcgi_temp_path $var/nginx-fastcgi;
    client_max_body_size 20m;
    server {
        listen 127.0.0.1:8080;
        root $root/src;
        index default.aspx;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_pass 127.0.0.1:9000;
        }
    }
}
NGINX
run nginx nginx -c "$var/nginx.conf" -g "daemon off;"
wait_port 8080
echo "HelpDesk runs at http://127.0.0.1:8080/ (run state in $var)"

if [ "$mode" = test ]; then
    HELPDESK_VAR=$var dotnet test tests/HelpDesk.Tests -nologo
else
    wait
fi
