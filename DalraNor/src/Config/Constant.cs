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

        // 管道消息里方法名的键，以及水晶球App发来的窗口命令
        public const string METHOD = "method", ADDOWNER = "setOwner", REMOVE = "removeOwner", ACTIVATE = "activate";
        // 登录后存在 %APPDATA%\db_cache\resources\ 下的用户与会员文件名
        public const string UserInfo = "userInfo", VipInfo = "vipInfo";
        // 网页地址里的 client 参数
        public const string ClientName = "DalraNor";
        // 网页服务的地址
        public static string COM_SERVER_HOST;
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

            // install.ini 的 host 不为空时替换默认的网页服务地址
            COM_SERVER_HOST = localUpdater.getConfig("host");
            if (string.IsNullOrEmpty(COM_SERVER_HOST))
            {
                COM_SERVER_HOST = "https://www.DalraNor.example";
            }

            // A non-empty "version" from the local config replaces the built-in default; a null or
            // empty value keeps the default.
            String localConfigVersion = localUpdater.getConfig("version");

            if (!string.IsNullOrEmpty(localConfigVersion))
            {
                Constant.Version = localConfigVersion;
            }
        }


    }

    /// <summary>
    /// Tags of the messages the companion app sends to the add-in.
    /// </summary>
    public static class IpcEvent
    {
        // 抠图完成后替换图片
        public const string MUSTANG_KOUTU_IMAGE_REPLACE = "koutuImageReplace";
    }
}
