#!/bin/bash
# Stands in for the Active Directory domain controller that the LDAP Query Tester queries:
# Debian's slapd (apt-get install slapd ldap-utils) with a small directory of its own in DIR.
#   ldap-server.sh start DIR PORT   starts slapd on ldap://127.0.0.1:PORT/ and loads two users
#                                   and a group of both (for the directory synchronisation, part 083)
#   ldap-server.sh stop DIR         stops it
# Base dc=toolkit,dc=local; bind as cn=admin,dc=toolkit,dc=local with password "secret".
set -e
DIR=$2; PORT=$3
if [ "$1" = stop ]; then
    [ -f "$DIR/slapd.pid" ] && kill "$(cat "$DIR/slapd.pid")" || true
    exit 0
fi
mkdir -p "$DIR/db"
# Active Directory names a user's and a group's structural class "user" and "group", which the
# directory synchronisation (part 083) reads; these two classes give the entries the same names.
cat > "$DIR/ad.schema" <<SCHEMA
objectclass ( 1.3.6.1.4.1.4203.666.83.1 NAME 'user' SUP inetOrgPerson STRUCTURAL )
objectclass ( 1.3.6.1.4.1.4203.666.83.2 NAME 'group' SUP groupOfNames STRUCTURAL )
SCHEMA
cat > "$DIR/slapd.conf" <<CONF
include /etc/ldap/schema/core.schema
include /etc/ldap/schema/cosine.schema
include /etc/ldap/schema/inetorgperson.schema
include $DIR/ad.schema
modulepath /usr/lib/ldap
moduleload back_mdb
pidfile $DIR/slapd.pid
database mdb
suffix "dc=toolkit,dc=local"
rootdn "cn=admin,dc=toolkit,dc=local"
rootpw secret
directory $DIR/db
CONF
/usr/sbin/slapd -f "$DIR/slapd.conf" -h "ldap://127.0.0.1:$PORT/"
for i in $(seq 50); do
    ldapsearch -x -H "ldap://127.0.0.1:$PORT/" -b "" -s base >/dev/null 2>&1 && break
    sleep 0.1
done
ldapadd -x -H "ldap://127.0.0.1:$PORT/" -D "cn=admin,dc=toolkit,dc=local" -w secret >/dev/null <<LDIF
dn: dc=toolkit,dc=local
objectClass: dcObject
objectClass: organization
dc: toolkit
o: Toolkit

dn: ou=People,dc=toolkit,dc=local
objectClass: organizationalUnit
ou: People

dn: uid=jdoe,ou=People,dc=toolkit,dc=local
objectClass: inetOrgPerson
objectClass: user
uid: jdoe
cn: John Doe
sn: Doe
givenName: John
displayName: John Doe
mail: jdoe@toolkit.local
title: Clerk

dn: uid=asmith,ou=People,dc=toolkit,dc=local
objectClass: inetOrgPerson
objectClass: user
uid: asmith
cn: Ann Smith
sn: Smith
givenName: Ann
displayName: Ann Smith
mail: asmith@toolkit.local

dn: cn=Clerks,ou=People,dc=toolkit,dc=local
objectClass: group
cn: Clerks
member: uid=jdoe,ou=People,dc=toolkit,dc=local
member: uid=asmith,ou=People,dc=toolkit,dc=local
LDIF
