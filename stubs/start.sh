# Starts the stand-ins that the program and its tests need; source it: . stubs/start.sh
# MariaDB with setup.sql, the local Kerberos realm with a ticket for this user, and the SQL
# Server stand-in on localhost:1433. Running it again does no harm.
standin_dir=$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)
export KRB5_CONFIG="$standin_dir/kerberos/krb5.conf"
export KRB5_KDC_PROFILE="$standin_dir/kerberos/kdc.conf"
export KRB5CCNAME=FILE:/tmp/file-transfer-import-krb5/ccache

service mariadb start >/dev/null 2>&1
mariadb < "$standin_dir/setup.sql"

if [ ! -f /tmp/file-transfer-import-krb5/principal ]; then
    mkdir -p /tmp/file-transfer-import-krb5
    kdb5_util create -s -r STANDIN.LOCAL -P standin-master >/dev/null 2>&1
    kadmin.local -q "addprinc -randkey $(whoami)" >/dev/null 2>&1
    kadmin.local -q "addprinc -randkey MSSQLSvc/localhost" >/dev/null 2>&1
    kadmin.local -q "addprinc -randkey MSSQLSvc/localhost:1433" >/dev/null 2>&1
    kadmin.local -q "ktadd -k /tmp/file-transfer-import-krb5/user.keytab $(whoami)" >/dev/null 2>&1
fi
pgrep -x krb5kdc >/dev/null || krb5kdc
kinit -k -t /tmp/file-transfer-import-krb5/user.keytab "$(whoami)"

if ! (exec 3<>/dev/tcp/127.0.0.1/1433) 2>/dev/null; then
    dotnet build "$standin_dir/SqlServer" -o /tmp/file-transfer-import-standin >/dev/null || return 1
    nohup dotnet /tmp/file-transfer-import-standin/SqlServerStandIn.dll >/tmp/file-transfer-import-standin.log 2>&1 &
    for attempt in $(seq 1 60); do
        (exec 3<>/dev/tcp/127.0.0.1/1433) 2>/dev/null && break
        sleep 0.5
    done
fi
