/*
 * Downloads a URL to a local file with resume: the server size is read first, an existing file
 * counts as a partial copy, and the request asks only for the bytes after it. Download returns
 * true only when the read loop finished without an exception, and progress goes to the console.
 */
using System;
using System.IO;
using System.Net;

namespace DalraNor.Utils
{
    internal class HttpDldFile
    {
        /// <summary>
        /// 下载功能
        /// </summary>
        /// <param name="url"></param>
        /// <param name="localfile"></param>
        /// <returns></returns>
        public bool Download(string url, string localfile)
        {
            bool downloaded = false;
            long startPos = 0;
            FileStream fs;
            // 打开网络连接
            long totalLength = GetHttpLength(url);
            Console.WriteLine("总大小：" + totalLength.ToString());
            // A reported length of exactly 745 ends the call with false before the local file is
            // opened.
            if (totalLength == 745)
            {
                Console.WriteLine("服务器空间不足！");
                return false;
            }
            if (File.Exists(localfile))
            {
                fs = File.OpenWrite(localfile);
                startPos = fs.Length;
                // A failed length query yields 0, so any existing file then counts as complete and
                // the call returns false.
                if (startPos >= totalLength)
                {
                    Console.WriteLine("本地文件大小：" + startPos.ToString() + "  服务器文件大小：" + totalLength.ToString());
                    fs.Close();
                    return false;
                }
                else
                {
                    fs.Seek(startPos, SeekOrigin.Current); //移动文件流中的当前指针
                }
            }
            else
            {
                fs = new FileStream(localfile, FileMode.Create);
                startPos = 0;
            }
            Stream downstream = null;
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                if (startPos > 0)
                {
                    // The Range starts at the existing file's length, so the bytes received are
                    // appended after it.
                    request.AddRange((int)startPos);//设置Range值
                }
                downstream = request.GetResponse().GetResponseStream();
                byte[] Buffer = new byte[512];
                int Readin = downstream.Read(Buffer, 0, Buffer.Length);
                long dldAmount = startPos;
                while (Readin > 0)
                {
                    dldAmount += Readin;
                    // Percent includes resumed bytes. With 1000 bytes on disk, a total of 4000 and
                    // a first 512-byte read, dldAmount is 1512 and percent is 151200 / 4000 = 37.
                    int percent = (int)((dldAmount * 100) / totalLength);
                    Console.WriteLine("已完成下载：" + percent.ToString() + "%。");
                    fs.Write(Buffer, 0, Readin);
                    Readin = downstream.Read(Buffer, 0, Buffer.Length);//继续读入
                }
                fs.Close();
                downstream.Close();
                downloaded = true;
            }
            catch (Exception)
            {
                // Bytes already written stay in the file, so a later call resumes from them.
                fs.Close();
                downstream?.Close();
                downloaded = false;
            }
            return downloaded;
        }


        /// <summary>
        /// Content-Length参数返回文件长度
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static long GetHttpLength(string url)
        {
            long length = 0;
            try
            {
                HttpWebRequest httpReq = (HttpWebRequest)WebRequest.Create(url);
                HttpWebResponse httpRes = (HttpWebResponse)httpReq.GetResponse();
                // The length is taken only from a 200 OK response; any other status or an
                // exception leaves 0.
                if (httpRes.StatusCode == HttpStatusCode.OK)
                {
                    length = httpRes.ContentLength;
                }
                httpRes.Close();
                return length;
            }
            catch (Exception)
            {
                return length;
            }
        }

    }
}
