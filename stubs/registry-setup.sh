#!/bin/bash
# Stand-in for a fact of every Windows host, used off Windows: HKLM\SYSTEM\CurrentControlSet\Services\PolicyAgent
# always exists there, and vApp2Service writes AssumeUDPEncapsulationContextOnSendRule into it. Mono keeps HKLM under
# /etc/mono/registry/LocalMachine; this creates the key there through Mono's own registry code when it is missing.
# Idempotent; needs write access to Mono's machine registry (root).
set -euo pipefail
out=$(csharp -e '
var hklm = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64);
hklm.CreateSubKey(@"SYSTEM\CurrentControlSet\Services\PolicyAgent").Close();
print(hklm.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\PolicyAgent") != null ? "PolicyAgent present" : "PolicyAgent missing");
' 2>&1)
echo "$out"
[[ "$out" == "PolicyAgent present" ]]
