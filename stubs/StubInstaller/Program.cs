// Stand-in for the client's installer (there is no Windows Installer here). stubs/run.sh serves it
// under FILENAME_32 and FILENAME_64. It exits with the code in STUB_INSTALLER_EXIT_CODE (0 when
// unset); on 0 it installs: it writes the product's registry key where
// BELNERELUtility.GetHeleniRegistryKey() reads it, with "ClientPath" set to the stand-in client
// STUB_CLIENT, unless STUB_INSTALLER_REGISTER is 0.
using System;
using Microsoft.Win32;

static class StubInstaller
{
    static int Main()
    {
        int exitCode = int.Parse(Environment.GetEnvironmentVariable("STUB_INSTALLER_EXIT_CODE") ?? "0");

        if (exitCode == 0 && Environment.GetEnvironmentVariable("STUB_INSTALLER_REGISTER") != "0")
        {
            string keyPath = (IntPtr.Size == 8) ? @"SOFTWARE\Wow6432Node\MellaDor\Heleni" : @"Software\MellaDor\Heleni";

            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(keyPath))
            {
                key.SetValue("ClientPath", Environment.GetEnvironmentVariable("STUB_CLIENT"));
            }
        }

        return exitCode;
    }
}
