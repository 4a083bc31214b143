/*
 * Holds process-wide settings: a debug/release flag and names derived from it, the add-in's base
 * directory and a hardware-derived device identifier. It also provides helpers that build paths
 * under that directory to module folders, the companion app and PNG images. Version is not stored
 * here; each read goes to the shared ParseIni instance for install.ini.
 */
using DeviceId;
using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;

namespace DalraNor.Common
{
    public static class Env
    {
        public static bool isDebug = false;
        /// <summary>
        /// Static initializers run in textual order, so isRelease, modeName and channel take
        /// isDebug's initial value once; changing isDebug later does not update them.
        /// </summary>
        public static bool isRelease = !isDebug;
        public static string modeName = isDebug ? "debug" : "release";
        public static string deviceId = "";

        public static string CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// The installed version, as install.ini beside the add-in gives it.
        /// </summary>
        public static string Version => ParseIni.localUpdater.getConfig("version");

        /// <summary>
        /// Handed to the companion app after the pipe name.
        /// </summary>
        public static string channel = modeName;

        static Env()
        {
            try
            {
                // Any failure while reading these hardware values is swallowed and deviceId stays
                // the empty string.
                deviceId = new DeviceIdBuilder()
            .AddMachineName()
            .AddProcessorId()
            .AddMotherboardSerialNumber()
            .AddSystemDriveSerialNumber()
            .ToString();
            }catch { }
        }
        public static string getModulePath(string moduleName = null, string path = "")
        {
            if (moduleName is object)
            {
                // For example, moduleName "X" and path "" give BaseDirectory\debug\X\release when
                // modeName is "release"; path is then resolved relative to that folder.
                return System.IO.Path.GetFullPath(System.IO.Path.Combine(Env.CurrentDirectory, @"debug\" + moduleName + @"\" + Env.modeName, path));
            }
            else
            {
                return Env.CurrentDirectory;
            }
        }

        /// <summary>
        /// The companion app (process name Config.Constant.WebName) lies beside the add-in.
        /// </summary>
        public static string getElectronPath()
        {
            return System.IO.Path.Combine(Env.CurrentDirectory, "水晶球App.exe");
        }

        public static string getImage(string name, string parentName = "", string baseName = "icon")
        {
            // For example, "save" becomes "save.png", while any name already containing ".png" is
            // kept as is; the result is BaseDirectory\icon\parentName\fileName by default.
            var fileName = name.Contains(".png") ? name : name + ".png";
            return System.IO.Path.GetFullPath(System.IO.Path.Combine(Env.CurrentDirectory, baseName, parentName, fileName));
        }
    }
}
