using System;
using System.Net;

namespace DalraNor.Utils
{
    /// <summary>
    /// 下载类
    /// </summary>
    public class DownLoad
    {
        /// <summary>
        /// 下载文件
        /// </summary>
        /// <param name="url"></param>
        /// <param name="path"></param>
        public static void DownloadFile(string url, string path)
        {
            using (WebClient wc = new WebClient())
            {
                wc.DownloadFile(url, path);
            }
        }
        /// <summary>
        /// 下载文件异步
        /// </summary>
        /// <param name="url"></param>
        /// <param name="path"></param>
        /// <param name="action"></param>
        public static WebClient DownloadFileAsync(string url, string path, Action action)
        {
            // The client is disposed as soon as this method returns, while the transfer it started
            // is still running.
            using (WebClient wc = new WebClient())
            {
                wc.DownloadFileAsync(new Uri(url), path);
                // The handler is attached after the transfer starts; the action runs on errors
                // too, only cancellation skips it.
                wc.DownloadFileCompleted += (sender, e) =>
                {
                    if (!e.Cancelled)
                    {
                        action();
                    }
                };
                return wc;
            }
        }
    }
}
