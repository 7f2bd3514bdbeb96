#!/bin/bash
# Stand-in for the merging unit (the device), which this machine lacks. It starts Debian's OpenSSH
# server on 127.0.0.1:22 with the device's accounts adm, cfg and mon, puts the device's commands
# (stubs/device/bin) on their PATH with passwordless sudo, and creates the device's state folder
# (configuration, identity, live values) and its log on first run.
# Run as root; safe to run again. Needs the Debian packages openssh-server, sudo, iputils-ping, python3.
# Plain passwords: adm -> admpass, cfg -> cfgpass, mon -> monpass. Each account's real password is what
# the program's Utility.PasswordTransformation (MU320Configurator.Util) makes of the plain one; every run sets them back.
# The state (/var/lib/mu320-standin, /data/log) is kept between runs: delete it to start afresh.
set -e
HERE=$(cd "$(dirname "$0")" && pwd)
STATE=/var/lib/mu320-standin
ICD=$HERE/../../MU320Driver_6_2/src/default.icd

# Lowercase hex MD5 of plain + suffix + "\n", cut to the plain's length (MU320Configurator.Util's Utility.PasswordTransformation).
transform() { printf '%s%s\n' "$1" '<SEED_SUFFIX>' | md5sum | cut -c1-${#1}; }

# The device's commands, for the accounts and for sudo (whose secure_path holds /usr/local/bin).
install -m 755 "$HERE"/bin/* /usr/local/bin/

for u in adm cfg mon; do
    if ! id -u "$u" >/dev/null 2>&1; then
        # Debian already has a group adm: the account joins it instead of getting its own.
        if getent group "$u" >/dev/null; then useradd -m -s /bin/bash -g "$u" "$u"; else useradd -m -s /bin/bash -U "$u"; fi
    fi
    echo "$u:$(transform "${u}pass")" | chpasswd
done

cat > /etc/sudoers.d/mu320-standin <<EOF
Cmnd_Alias DEVICE = /usr/local/bin/muget, /usr/local/bin/downloadconfig, /usr/local/bin/updateconfig, \\
    /usr/local/bin/update_password, /usr/local/bin/signed_firmware_update, \\
    /usr/local/bin/signed_update_license, /usr/local/bin/user_reboot
adm, cfg, mon ALL=(root) NOPASSWD: DEVICE
EOF
chmod 440 /etc/sudoers.d/mu320-standin

# State: created once from the templates beside this script; the configuration from the 6.2 default ICD.
if [ ! -f "$STATE/cfg/cfg.cid" ]; then
    [ -f "$ICD" ] || { echo "start.sh: no default ICD at $ICD" >&2; exit 1; }
    mkdir -p "$STATE/cfg"
    cp "$HERE/state/identity" "$HERE/state/live" "$STATE/"
    python3 - "$ICD" "$STATE/cfg/cfg.cid" "$STATE/identity" <<'EOF'
# Writes the identity (PhyNam model, serNum, swRev, hwRev) and the addresses into the ICD copy.
import sys
from xml.dom import minidom
ident = dict(l.rstrip('\n').split('=', 1) for l in open(sys.argv[3]) if '=' in l)
doc = minidom.parse(sys.argv[1])
def set_text(node, value):
    if node.firstChild: node.firstChild.data = value
    else: node.appendChild(doc.createTextNode(value))
phynam = {'model': ident['cortec'], 'serNum': ident['serial'], 'swRev': ident['fwver'], 'hwRev': ident['cortec'][-1]}
for t in doc.getElementsByTagName('DOType'):
    for da in t.getElementsByTagName('DA') if t.getAttribute('id') == 'PhyNam' else []:
        vals = da.getElementsByTagName('Val')
        if da.getAttribute('name') in phynam and vals: set_text(vals[0], phynam[da.getAttribute('name')])
for c in doc.getElementsByTagName('ConnectedAP'):
    ip = {'Ethernet_1': ident['eth0_ip'], 'Ethernet_2': ident['eth1_ip']}.get(c.getAttribute('apName'))
    for p in c.getElementsByTagName('P'):
        if ip and p.getAttribute('type') == 'IP': set_text(p, ip)
open(sys.argv[2], 'wb').write(doc.toxml(encoding='utf-8').replace(b'?><', b'?>\n<', 1))
EOF
    hash=$(md5sum < "$STATE/cfg/cfg.cid" | cut -d' ' -f1)
    printf 'PROGRAM %s\n\tVAR\n\n\tEND_VAR\n\nEND_PROGRAM' "$hash" > "$STATE/cfg/logic.st"
    printf '%s' "$hash" > "$STATE/cfg/references.extref"
fi
# A kept state gets the live values it lacks from the template (e.g. goose_sub_on).
awk -F= 'NR == FNR { seen[$1]; next } !($1 in seen)' "$STATE/live" "$HERE/state/live" >> "$STATE/live"
mkdir -p /data/log
[ -f /data/log/general_log.old ] || cp "$HERE/state/general_log.old" /data/log/
device_log 001
chmod 755 /data /data/log

# OpenSSH on 127.0.0.1:22 with password logins; a running server re-reads its settings.
cat > /etc/ssh/sshd_config.d/mu320-standin.conf <<EOF
ListenAddress 127.0.0.1:22
PasswordAuthentication yes
EOF
ssh-keygen -A >/dev/null
mkdir -p /run/sshd
/usr/sbin/sshd -t
if [ -f /run/sshd.pid ] && kill -0 "$(cat /run/sshd.pid)" 2>/dev/null; then
    kill -HUP "$(cat /run/sshd.pid)"
else
    /usr/sbin/sshd
fi
for i in $(seq 50); do (exec 3<>/dev/tcp/127.0.0.1/22) 2>/dev/null && break; sleep 0.1; done
echo "device stand-in: ssh on 127.0.0.1:22 (adm/admpass, cfg/cfgpass, mon/monpass, transformed), state in $STATE"
