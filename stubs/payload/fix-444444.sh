#!/bin/sh
# Stand-in for the cert replacement patch's installer on the controller.
# dn=0 unpacks the patch to run now, dn=1 deploys it to run at 3:02 AM, dn=3 cleans up.
cd /var/log
if [ "$1" = "dn=3" ]; then
	rm -f pdl-444444.tgz pdl-444444.tgz.md5sum ip-444444 all-444444
	echo "Removed the patch files."
	exit 0
fi
md5sum -c pdl-444444.tgz.md5sum > /dev/null || { echo "The patch files are damaged."; exit 1; }
tar -xzf pdl-444444.tgz
rm -f patch_error patch_applied
if [ "$1" = "dn=1" ]; then
	echo "2 3 * * * /var/log/patchscript-444444 vd=1 pr=0" > /etc/crontab-444444
	echo "The patch is deployed and runs at 3:02 AM."
else
	echo "The patch is unpacked."
fi
