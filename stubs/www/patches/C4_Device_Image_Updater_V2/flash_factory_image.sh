#!/bin/sh
# Stand-in for the device's re-imaging script: fetches the release manifest and each file it
# lists from $repo/$version; the device itself is not written.
cd "$home_dir" || exit 1
[ -e "$version.xml" ] || wget -q -O "$version.xml" "$repo/$version/$version.xml" || { echo "Error: no manifest for $version"; exit 1; }
for f in $(sed -n 's:.*<file>\(.*\)</file>.*:\1:p' "$version.xml"); do
	wget -q -O "$f" "$repo/$version/$f" || { echo "Error: failed to fetch $f"; exit 1; }
	echo "Fetched $f"
done
echo "Device flashed successfully"
