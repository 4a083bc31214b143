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
            // The client is disposed by its completed handler, once the transfer has ended.
            WebClient wc = new WebClient();
            {
                // The action runs only when the file arrived: not on cancellation or an error.
                wc.DownloadFileCompleted += (sender, e) =>
                {
                    wc.Dispose();
                    if (!e.Cancelled && e.Error == null)
                    {
                        action();
                    }
                };
                wc.DownloadFileAsync(new Uri(url), path);
                return wc;
            }
        }
    }
}
