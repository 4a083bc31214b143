using System;

using DalraNor.Common;

using static DalraNor.Common.ParseIni;

namespace Config
{
    /// <summary>
    /// Static settings read by the add-in; every value is filled once, by the static constructor,
    /// on first use of the class.
    /// </summary>
    public static class Constant
    {
        // 本地存储文件的路径
        public static string LocalStoragePath;
        // Cookie存放的地址
        public static string CookiePath;

        public static string Version;

        public static string WebName;
        // 管道名称
        public static string PipeName;
        static Constant()
        {
            // 本地存储路径
            LocalStoragePath = AppDomain.CurrentDomain.BaseDirectory + @"/LocalStorage";

            // 水晶球的Cookie路径
            CookiePath = AppDomain.CurrentDomain.BaseDirectory;

            // 水晶球插件的版本
            Version = "2.0.3.9";

            // 水晶球App的名字
            WebName = "水晶球App";

            // 管道名称
            PipeName = @"\\.\pipe\";

            // A non-empty Version from the local config replaces the built-in default; a null or
            // empty value keeps the default.
            String localConfigVersion = localUpdater.getConfig("Version");

            if (!string.IsNullOrEmpty(localConfigVersion))
            {
                Constant.Version = localConfigVersion;
            }
        }


    }
}
