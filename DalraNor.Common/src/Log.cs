/*
 * Writes error entries to a daily text file with the managed call chain, and builds report
 * payloads that are serialized to JSON, optionally gzipped, Base64-encoded and posted as form
 * data. WriteLog writes only to the local file. getLogData and getInstallData build ReportData
 * objects for PostFunction, which sends each one to the url plus path it carries. Network failures
 * are swallowed in PostFunction but not in GetFunction. addpathPower grants folder rights to a
 * user.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Diagnostics;
using System.Web;
using System.Reflection;
using System.Security.AccessControl;
using Microsoft.VisualBasic;
using System.Runtime.CompilerServices;
using System.IO.Compression;

namespace DalraNor.Common
{
    public class Log
    {
        public const string LEVEL_ERROR = "error";

        [MethodImpl(MethodImplOptions.NoInlining)]
        static Log()
        {
            // Runs once before any Log member is first used and sets TLS 1.2 as a process-wide
            // setting for the web requests made below.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void WriteLog(string msg, string funcName = "", string filePath = "")
        {
            var data = getLogData(msg, funcName, filePath);
            WriteLocalLog(msg,funcName,filePath);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void WriteLocalLog(string msg, string funcName, string filePath)
        {
            try
            {
                // Logs go to %APPDATA%\DalraNor\log, and one file is kept per calendar day, named
                // like 2024_03_05.log.
                string path = Environment.GetEnvironmentVariable("APPDATA") + @"\DalraNor\log\";
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                // 按天生成日志
                DateTime dt = DateTime.Now;
                string fullPath = Path.Combine(path, dt.ToString("yyyy_MM_dd") + ".log");

                // 得到调用堆栈
                StackFrame[] stacks = new StackTrace().GetFrames();

                string systemFrames = "System";
                string callChain = string.Empty;
                string frameName = string.Empty;

                // 倒过来, 从 Main 开始
                for (int i = 1; i < stacks.Length; i++)
                {
                    // Index 0 is this method, so the walk starts at 1. Each kept name is put in
                    // front, so frames WriteLocalLog, WriteLog, Foo and Main give
                    // "Main-->Foo-->WriteLog-->", and TrimEnd then strips the trailing arrow.
                    StackFrame frame = stacks[i];
                    // The walk stops at the first frame whose IL offset is unknown (-1), and the
                    // frames above it are left out.
                    if (frame.GetILOffset() == -1)
                    {
                        break;
                    }
                    frameName = frame.GetMethod().Name;
                    // A name is dropped only when it is a substring of "System", not when the
                    // method belongs to a System namespace.
                    if (!systemFrames.Contains(frameName))
                    {
                        // 去除调用的堆栈
                        callChain = frameName + "-->" + callChain;
                    }
                }

                stacks = null;
                frameName = null;
                systemFrames = null;

                // A new file is created and written with the default UTF-8 writer, and an existing
                // one is opened for append. Both branches write the same block: time, source,
                // caller name, message, call chain, a dashed separator and a blank line.
                if (!File.Exists(fullPath))
                {
                    FileStream fs = new FileStream(fullPath, FileMode.Create, FileAccess.Write);
                    StreamWriter writer = new StreamWriter(fs);
                    writer.WriteLine(DateTime.Now.ToString("HH:mm:ss"));
                    writer.WriteLine(@"Source:" + filePath);
                    writer.WriteLine(@"Last:" + funcName);
                    writer.WriteLine(@"Message:" + msg);
                    writer.WriteLine(@"StackTrace:" + callChain.TrimEnd('-', '>'));
                    writer.WriteLine(@"---------------------");
                    writer.WriteLine();
                    writer.Close();
                    fs.Close();
                }
                else
                {
                    StreamWriter sw = new StreamWriter(fullPath, true, Encoding.UTF8);
                    sw.WriteLine(DateTime.Now.ToString("HH:mm:ss"));
                    sw.WriteLine(@"Source:" + filePath);
                    sw.WriteLine(@"Last:" + funcName);
                    sw.WriteLine(@"Message:" + msg);
                    sw.WriteLine(@"StackTrace:" + callChain.TrimEnd('-', '>'));
                    sw.WriteLine(@"---------------------");
                    sw.WriteLine();
                    sw.Close();
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ToBase64(string str, bool gzip = true)
        {
            // The text is trimmed and encoded as UTF-8 before gzip and Base64 are applied.
            var bytes = Encoding.UTF8.GetBytes(str.Trim());
            // With gzip false the result is plain Base64; for example, "abc" gives "YWJj".
            if (gzip == true)
            {
                bytes = Log.Compress(bytes);
            }
            return Convert.ToBase64String(bytes);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static byte[] Compress(byte[] rawData)
        {
            MemoryStream ms = new MemoryStream();
            // leaveOpen is true so ms can still be read after the gzip stream is closed. Close
            // must come before ToArray because it writes the remaining compressed data and the
            // gzip footer.
            GZipStream compressedzipStream = new GZipStream(ms, CompressionMode.Compress, true);
            compressedzipStream.Write(rawData, 0, rawData.Length);
            compressedzipStream.Close();
            return ms.ToArray();
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void PostFunction(ReportData data,bool gzip =true)
        {
            try
            {
                // url is cleared after use so NullValueHandling.Ignore leaves it out of the JSON,
                // while path is still sent. The caller's object keeps url as null afterwards.
                string url = data.url + data.path;
                data.url = null;
                var json = Log.ToBase64(JsonConvert.SerializeObject(data, Formatting.None, new JsonSerializerSettings()
                {
                    NullValueHandling = NullValueHandling.Ignore
                }),gzip);
                var request = WebRequest.Create(url) as HttpWebRequest;
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                // The body looks like data=<URL-encoded Base64>&gzip=1&web=0. UrlEncode escapes
                // the '+', '/' and '=' of Base64, and the keys are fixed and written as they are.
                var dict = new Dictionary<string, string>(){
                    {"data",json},
                    {"gzip",gzip?"1":"0"},
                    {"web","0"}
                };
                var formData = new StringBuilder();
                var fieldCount = 0;
                foreach (var keyValue in dict)
                {
                    if (fieldCount > 0)
                    {
                        formData.Append('&');
                    }
                    var value = HttpUtility.UrlEncode(keyValue.Value);
                    formData.AppendFormat("{0}={1}", keyValue.Key, value);
                    fieldCount++;
                }
                var reqParam = Encoding.UTF8.GetBytes(formData.ToString());
                int length = reqParam.Length;
                // ContentLength is the byte count of the UTF-8 body and must be set before the
                // request stream is opened.
                request.ContentLength = length;
                var st = request.GetRequestStream();
                st.Write(reqParam, 0, length);
                st.Close();
                var response = request.GetResponse() as HttpWebResponse;
                var reader = new StreamReader((response).GetResponseStream(), Encoding.GetEncoding("utf-8"));
                // The response body is read and discarded; only completion of the call matters.
                reader.ReadToEnd();
                reader.Close();
                response.Close();
            }
            catch (Exception e)
            {
                /// 忽略错误, 因为上传日志有失败概率
              }
        } 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GetFunction(string  str)
        {
            // Unlike PostFunction there is no try/catch, so network and HTTP errors reach the
            // caller.
            string url = "https://report-api.example/v1/report/transfer";
            byte[] compressedBytes = Log.Compress(Encoding.UTF8.GetBytes(str));
            // The gzip bytes are turned into text with Encoding.Default, URL-encoded and sent as
            // the whole body, with no field name.
            var reqParam = Encoding.UTF8.GetBytes(HttpUtility.UrlEncode(Encoding.Default.GetString(compressedBytes)));
            var request = WebRequest.Create(url) as HttpWebRequest;
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            request.ContentLength = reqParam.Length;
            var st = request.GetRequestStream();
            st.Write(reqParam, 0, reqParam.Length);
            st.Close();
            var responseStream = (request.GetResponse() as HttpWebResponse).GetResponseStream();
            StreamReader sr = new StreamReader(responseStream, Encoding.UTF8);
            sr.ReadToEnd();
            responseStream.Close();
            sr.Close();
        } 

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetTimeStamp()
        {
            // Gives local time as 14 digits (year, then month, day, hour, minute and second) so
            // getLogData can parse it into a long. Unlike getInstallData's value, this is not
            // milliseconds since 1970.
            return DateTime.Now.ToString("yyyyMMddHHmmss");
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ReportData getInstallData()
        {
            long nowTicks = DateTime.UtcNow.Ticks;
            DateTime d1970 = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            // Ticks are 100 ns units, so dividing by 10000 gives milliseconds since 1970, which is
            // 13 digits. UTC time is used, so the value does not depend on the machine's time zone.
            long ts = (nowTicks - d1970.Ticks) / 10000; //除10000调整为13位      
            // PostFunction joins url and path. app set to null is dropped from the JSON, while
            // project keeps the empty string from the constructor.
            var log = new ReportData{
                url = "https://report-api.example",
                path= "/v1/report/transfer",
                app = null,
                report_time = ts,
                sdk_version=""
            };
            log.runtime = new ReportData.RUNTIME(){
                  os = SystemInfo.computerInfo.OSFullName,
                  model = SystemInfo.bit,
            };
            log.status = "loading";
            
            // Env.isDebug picks "test" or "prod" for env. The null page_time is omitted, but int
            // fields such as is_login and is_first_day are always sent, here as 0.
            log.data = new ReportData.DATA(){  
                        env = Env.isDebug?"test":"prod",
                        user_id = "",
                        is_login = 0,   
                        event_id = 39014,  
                        project_ver = ParseIni.localUpdater.getConfig("version"),
                        is_first_day = 0,
                        session_id = "", 
                        device_id = Env.deviceId, 
                        @event = "intall", 
                        timestamp = ts,  
                        referrer = "",
                        page_time = null,
                        attributes = new ReportData.ATTRIBUTES {
                            region_id = "1",
                            biz_code = "YOUR_BIZ_CODE",
                            endpoint = "pc",
                        },
                    };
            return log;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ReportData getLogData(string message, string funcName, string filePath)
        {
            // One frame is built from the caller-supplied names; its line and column stay 0.
            var stackTrace = new List<ReportData.STACKTRACE>(){
                new ReportData.STACKTRACE{
                 func = funcName,
                 file = filePath
                }
            };
            // Here project is null and omitted, and app keeps the empty string. RUNTIME fields not
            // set here, such as os, model and browser, are null and left out when posted.
            var log = new ReportData
            {
                url = "https://log-api.example",
                path = "/api/log/v1/reports",
                project = null,
                runtime = new ReportData.RUNTIME()
                {
                    plat = "wpspc",
                    version = "1.0.0",
                    hostname = "dalranor",
                },
                data = new ReportData.DATA()
                {
                    level = "error",
                    log_type = "9",
                    env = "test",
                    timestamp = Convert.ToInt64(Log.GetTimeStamp()),
                    user_id = "",
                    device_id = "",
                    is_login = 0,
                    message = message,
                    attributes = new ReportData.ATTRIBUTES()
                    {
                     module   = null,
                     request   = new ReportData.REQUEST()
                     {
                        method = "POST",
                        ua     = null
                     },
                     stacktrace  = stackTrace
                    },
                },
            };
            return log;
        }

        // 修改文件夹权限
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void addpathPower(string pathname, string username, string power)
        {
            try
            {
                DirectoryInfo dInfo = new DirectoryInfo(pathname);
                // Setting Attributes to Normal clears every other attribute too, not only
                // ReadOnly.
                if ((dInfo.Attributes & FileAttributes.ReadOnly) != 0)
                {
                    dInfo.Attributes = FileAttributes.Normal;
                }
                DirectorySecurity dSecurity = dInfo.GetAccessControl();

                // SYNCHRONIZE grants full control inherited by subfolders only, not by the folder
                // itself (InheritOnly). The other three grant Read, Write or Modify on this folder
                // alone. Any other string adds no rule, yet SetAccessControl still runs.
                if (power == "SYNCHRONIZE")
                {
                    dSecurity.AddAccessRule(new FileSystemAccessRule(username, FileSystemRights.FullControl, InheritanceFlags.ContainerInherit, PropagationFlags.InheritOnly, AccessControlType.Allow));
                }
                else if (power == "CONTINUE")
                {
                    dSecurity.AddAccessRule(new FileSystemAccessRule(username,  FileSystemRights.Read, AccessControlType.Allow));
                }
                else if (power == "USERWRITE")
                {
                    dSecurity.AddAccessRule(new FileSystemAccessRule(username,  FileSystemRights.Write, AccessControlType.Allow));
                }
                else if (power == "ADVFOLDERS")
                {
                    dSecurity.AddAccessRule(new FileSystemAccessRule(username, FileSystemRights.Modify, AccessControlType.Allow));
                }

                dInfo.SetAccessControl(dSecurity);
            }

            catch
            {
                // Any failure, such as a missing folder or an unknown user name, is ignored and
                // the rule is not applied.
                return;
            }
        }
    }
}
