/*
 * Opens a registry root in the view that matches the OS bitness.
 */
using Microsoft.Win32;
using System.Runtime.CompilerServices;

namespace DalraNor.Common
{
    public static class Registry
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static RegistryKey getHiveRegistryKey(RegistryHive hKey = RegistryHive.LocalMachine)
        {
            RegistryKey rk;
            // Choosing by the OS rather than the process lets a 32-bit process on 64-bit Windows
            // read the 64-bit view instead of the redirected one.
            if (System.Environment.Is64BitOperatingSystem)
            {
                rk = RegistryKey.OpenBaseKey(hKey, RegistryView.Registry64);
            }
            else
            {
                rk = RegistryKey.OpenBaseKey(hKey, RegistryView.Registry32);
            }

            return rk;
        }

    }
}
