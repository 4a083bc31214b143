namespace DalraNor.Common
{
    /// <summary>
    /// Keys and values of the JSON messages the companion app sends over the pipe, and names the
    /// add-in's requests use.
    /// </summary>
    public static class Constants
    {
        public const string ACTION = "action";
        public const string DATA = "data";
        public const string PING = "ping";
        public const string MESSAGE = "message";
        public const string METHOD = "method";
        public const string LOGIN = "login";
        public const string DOWNLOAD = "download";
        public const string ABORT = "abort";
        public const string ACTIVITY = "activity";
        public const string GB2312 = "GB2312";
    }

    public static class Httpmethod
    {
        public const string Get = "GET";
    }
}
