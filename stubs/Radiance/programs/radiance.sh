#!/bin/sh
# Stand-in for the Radiance program named like this link (an outside renderer): runs
# RadianceStandIn.exe (stubs/Radiance/Radiance.cs) with the program name first.
exec mono "$(dirname "$(readlink -f "$0")")/../../../bin/RadianceStandIn.exe" "$(basename "$0")" "$@"
