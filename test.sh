#!/bin/sh
# Installs what is missing (Debian), starts CUPS with the cups-pdf queue as the default printer,
# builds and runs the tests under Xvfb.
set -e
packages="mono-devel libgdiplus xvfb cups printer-driver-cups-pdf"
dpkg -s $packages >/dev/null 2>&1 || { apt-get update && DEBIAN_FRONTEND=noninteractive apt-get install -y $packages; }
lpstat -r | grep -q "is running" || cupsd
lpstat -p PDF >/dev/null 2>&1 || lpadmin -p PDF -E -v cups-pdf:/ -P /usr/share/ppd/cups-pdf/CUPS-PDF_opt.ppd
lpadmin -d PDF
xvfb-run -a dotnet test tests
