/*
 * The static constructor runs once, on first use, and looks for an installed Click-to-Run Office.
 * It checks the LocalMachine hive, then the CurrentUser hive, first in the native configuration
 * key and then in the WOW6432Node key. From these it records the OfficeClickToRun.exe path, the
 * bitness, a product description and the file version. An exception stops the search, and only its
 * message is kept in errorMessage. IsVersion2016OrLater then reads the file version that was
 * captured.
 */
using Microsoft.VisualBasic;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Win32;
namespace DalraNor.Common
{
    public static class OfficeInfo
    {
        public static string Path;
        public static string Platform;
        public static FileVersionInfo fileVersionInfo;

        public static string officeID;
        public static bool is64Bit;
        public static string errorMessage;

        /// <summary>
        /// Member names are matched against the ProductReleaseIds registry value, and the
        /// Description text is what ends up in officeID.
        /// </summary>
        public enum OfficeID
        {
            [Description("Office 2019 专业增强版（零售）")]
            ProPlus2019Retail,
            [Description("Office 2019 专业增强版（批量）")]
            ProPlus2019Volume,
            [Description("Office 2019 家庭和学生版")]
            HomeStudent2019Retail,
            [Description("Office 2016 专业增强版（零售）")]
            ProPlusRetail,
            [Description("Office 2016 专业增强版（批量）")]
            ProPlusVolume,
            [Description("Office 2016 家庭和学生版")]
            HomeStudentRetail,
            [Description("Office 365 个人版、家庭版")]
            O365HomePremRetail,
            [Description("Office 365 教育版、E3 等")]
            O365ProPlusRetail
        }
        static OfficeInfo()
        {
            try
            {
                // LocalMachine comes first, and the loop breaks once Path is set, so CurrentUser
                // is read only when LocalMachine yields no path.
                foreach (var root in new RegistryKey[] { Registry.getHiveRegistryKey(RegistryHive.LocalMachine), Registry.getHiveRegistryKey(RegistryHive.CurrentUser) })
                {
                    var configKeyPath = @"SOFTWARE\Microsoft\Office\ClickToRun\Configuration";
                    var k = root.OpenSubKey(configKeyPath);
                    findOfficeInfo(k);
                    // officeID is reassigned on every pass, so a CurrentUser pass replaces the
                    // LocalMachine value, possibly with null.
                    officeID = getOfficeId(k);
                    k?.Close();
                    // The 32-bit view is tried only when the native key gave no path;
                    // findOfficeInfo marks a match found through it as x86.
                    if (String.IsNullOrEmpty(Path))
                    {
                        var wow = root.OpenSubKey(@"SOFTWARE\WOW6432Node\Microsoft\Office\ClickToRun\Configuration");
                        findOfficeInfo(wow);
                        wow?.Close();
                    }
                    // Each hive key is closed before the next one is tried or the loop breaks.
                    root.Close();
                    if (!String.IsNullOrEmpty(Path))
                    {
                        break;
                    }
                }

                if (!String.IsNullOrEmpty(Path))
                {
                    // fileVersionInfo is assigned only here, so IsVersion2016OrLater requires that
                    // a path was found.
                    fileVersionInfo = FileVersionInfo.GetVersionInfo(Path);
                }
            }
            catch (Exception ex)
            {
                // Fields set before the exception keep their values.
                errorMessage = ex.Message;
            }

        }
        /// <summary>
        /// A null officeKey (a missing configuration key) finds nothing. Each numeric subkey with an
        /// existing OfficeClickToRun.exe overwrites the result, so the last match in enumeration
        /// order wins.
        /// </summary>
        public static void findOfficeInfo(RegistryKey officeKey)
        {
            if (officeKey == null)
            {
                return;
            }
            var installRootKey = @"\Common\InstallRoot";
            foreach (String name
                in officeKey.GetSubKeyNames().Where(name => Utils.IsNumeric(name)).ToArray())
            {
                RegistryKey sub = officeKey.OpenSubKey(name + installRootKey);
                if (sub != null)
                {
                    // The folder in the InstallRoot Path value plus the executable name forms the
                    // candidate path.
                    var exePath = sub.GetValue("Path").ToString() + @"\OfficeClickToRun.exe";
                    if (System.IO.File.Exists(exePath))
                    {
                        Path = exePath;
                        // The result is x64 only when the key was opened through the 64-bit view
                        // and its name lacks WOW6432Node.
                        var is64 = officeKey.View.ToString() == "Registry64" && !officeKey.Name.ToString().Contains(@"WOW6432Node");
                        is64Bit = is64;
                        Platform = (is64 ? "x64" : "x86");
                    }
                    sub.Close();
                }
            }
        }
        /// <summary>
        /// Returns the Description text of the matching OfficeID member, or null when hKey is null
        /// or no Primary key or no match exists.
        /// </summary>
        public static string getOfficeId(RegistryKey hKey)
        {
            var k = hKey?.OpenSubKey(@"Primary");
            if (k != null)
            {
                var officeID = ExtensionMethods.EnumHelper.getDescription<OfficeID>((k.GetValue("ProductReleaseIds")).ToString());
                k.Close();
                if (officeID != null)
                {
                    return officeID;
                }
            }
            return null;
        }
        public static bool IsVersion2016OrLater()
        {
            // ProductVersion is preferred and FileVersion is the fallback. For example,
            // "16.0.1234.1000" gives 16 and true, "15.0.5452.1000" gives false, and unparsable
            // text leaves 0, which gives false.
            var majorText = (fileVersionInfo.ProductVersion ?? fileVersionInfo.FileVersion).Split(new char[] { '.' }).First();
            int major = 0;
            int.TryParse(majorText, out major);
            return major >= 16; //15.5452.1000
        }
    }
}
