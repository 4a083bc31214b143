/*
 * Captures OS facts once at type initialization: a ComputerInfo, the 64-bit flag with its
 * "x64"/"x86" label, and the installed UI culture name lower-cased, for example "en-us".
 */
using Microsoft.VisualBasic.Devices;
using System;
using Microsoft.Win32;

namespace DalraNor.Common
{
    public static class SystemInfo
    {
        public static ComputerInfo computerInfo = new ComputerInfo();
        public static string bit = Environment.Is64BitOperatingSystem ? "x64" : "x86";
        public static bool is64Bit = Environment.Is64BitOperatingSystem;
        public static string osLanguage = System.Globalization.CultureInfo.InstalledUICulture.Name.ToLower();

    }
}
