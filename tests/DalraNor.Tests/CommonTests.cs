using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using DalraNor.Common;
using Xunit;

namespace DalraNor.Tests
{
    public class CommonTests
    {
        [Fact]
        public void ParseIni_reads_writes_and_yields_empty_for_missing()
        {
            var file = Path.Combine(TestEnvironment.AppData, "install.ini");
            // The section name "m" is what setMainKey selects below.
            File.WriteAllText(file, "[m]\nversion=2.0.1\npath=http://127.0.0.1/update.ini\n");
            var ini = new ParseIni(file).setMainKey("m");
            Assert.Equal("2.0.1", ini.getConfig("version"));
            // A missing key or section comes back as IniParser gives it (null), a missing file as "".
            Assert.True(string.IsNullOrEmpty(ini.getConfig("nothing")));
            // An existing file whose section is absent.
            Assert.True(string.IsNullOrEmpty(new ParseIni(file).setMainKey("x").getConfig("version")));

            Assert.True(ini.SetConfig("version", "2.0.2"));
            Assert.Equal("2.0.2", new ParseIni(file).setMainKey("m").getConfig("version"));

            // With false the argument is read as INI text, not a path. There is then no file to
            // save to, so SetConfig reports false.
            var text = new ParseIni("[Updater]\nversion=3.1\n", false).setMainKey("Updater");
            Assert.Equal("3.1", text.getConfig("version"));
            Assert.False(text.SetConfig("version", "4"));

            var missing = new ParseIni(Path.Combine(TestEnvironment.AppData, "none.ini")).setMainKey("m");
            Assert.False(missing.hasData);
            Assert.Equal("", missing.getConfig("version"));
            Assert.False(missing.SetConfig("version", "1"));
        }

        [Fact]
        public void CleanAll_keeps_the_newest_files_of_each_cache()
        {
            // The image cache folder. Its subfolder must survive the clean.
            var dir = Cache.CacheId.Img.path;
            Directory.CreateDirectory(Path.Combine(dir, "sub"));
            // Twelve files aged 20 down to 9 hours back. The newest ten (2 to 11) are expected to
            // stay, so 0.png and 1.png go.
            for (int i = 0; i < 12; i++)
            {
                var f = Path.Combine(dir, i + ".png");
                File.WriteAllText(f, "x");
                // Older index = older file (Mono reports the earlier of ctime and mtime as creation time).
                var t = DateTime.Now.AddHours(i - 20);
                File.SetCreationTime(f, t);
                File.SetLastWriteTime(f, t);
            }
            Cache.CleanAll();
            var left = Directory.GetFiles(dir).Select(Path.GetFileName).OrderBy(n => n).ToArray();
            Assert.Equal(Enumerable.Range(2, 10).Select(i => i + ".png").OrderBy(n => n), left);
            Assert.True(Directory.Exists(Path.Combine(dir, "sub")));
        }

        [Fact]
        public void WriteLog_writes_and_appends_the_day_file_in_the_log_cache()
        {
            Log.WriteLog("first entry");
            Log.WriteLog("second entry", "WriteLog_test", Log.LEVEL_ERROR);
            // One file per local day, named like 2000_01_31.log.
            var file = Path.Combine(Cache.CacheId.Log.path, DateTime.Now.ToString("yyyy_MM_dd") + ".log");
            var text = File.ReadAllText(file);
            Assert.Contains("Message:first entry", text);
            // WriteLog separates its fields with the platform newline.
            Assert.Contains("Last:WriteLog_test\nMessage:second entry".Replace("\n", Environment.NewLine), text);
            Assert.Contains("Source:" + Log.LEVEL_ERROR, text);
            // The calling method's name is recorded in the entry.
            Assert.Contains(nameof(WriteLog_writes_and_appends_the_day_file_in_the_log_cache), text);
        }

        [Fact]
        public void PostFunction_posts_the_report_as_a_base64_gzip_form_to_url_plus_path()
        {
            // Port 0 lets the system choose a free port. The listener is stopped so HttpListener
            // can take that port.
            var port = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            port.Start();
            var url = "http://127.0.0.1:" + ((System.Net.IPEndPoint)port.LocalEndpoint).Port;
            port.Stop();
            var http = new System.Net.HttpListener();
            http.Prefixes.Add(url + "/");
            http.Start();
            // Listening starts before the post, so the request is not missed.
            var got = http.GetContextAsync();
            var report = Log.getLogData("boom", "func", "file");
            report.url = url;
            // PostFunction runs on another thread because it waits for the response that this
            // thread sends.
            System.Threading.Tasks.Task.Run(() => Log.PostFunction(report));
            Assert.True(got.Wait(10000));
            var form = System.Web.HttpUtility.ParseQueryString(new StreamReader(got.Result.Request.InputStream).ReadToEnd());
            // Closing the response lets the first post complete before the next ones.
            got.Result.Response.Close();
            // Each post frees its connection, so more posts than the per-host limit (2) still arrive.
            for (int i = 0; i < 2; i++)
            {
                var next = http.GetContextAsync();
                var again = Log.getLogData("again", "", "");
                again.url = url;
                System.Threading.Tasks.Task.Run(() => Log.PostFunction(again));
                Assert.True(next.Wait(10000));
                next.Result.Response.Close();
            }
            http.Stop();
            // The report's path is appended to its url.
            Assert.Equal("/api/log/v1/reports", got.Result.Request.Url.AbsolutePath);
            Assert.Equal(new[] { "1", "0" }, new[] { form["gzip"], form["web"] });
            // data is base64 of a gzip stream of UTF-8 JSON.
            var gz = new System.IO.Compression.GZipStream(new MemoryStream(Convert.FromBase64String(form["data"])), System.IO.Compression.CompressionMode.Decompress);
            var json = Newtonsoft.Json.Linq.JObject.Parse(new StreamReader(gz, System.Text.Encoding.UTF8).ReadToEnd());
            // The target url is left out of the payload, while the path stays in it.
            Assert.Null(json["url"]);
            Assert.Equal("/api/log/v1/reports", (string)json["path"]);
            Assert.Equal("boom", (string)json["data"]["message"]);
        }

        [Fact]
        public void OfficeInfo_finds_the_click_to_run_install_and_names_the_product()
        {
            var root = Path.Combine(TestEnvironment.AppData, "office");
            Directory.CreateDirectory(root);
            File.WriteAllText(Path.Combine(root, "OfficeClickToRun.exe"), "");
            // An install recorded for the current user only (none under the local machine) is found.
            using (var key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Microsoft\Office\ClickToRun\Configuration"))
                key.CreateSubKey(@"16\Common\InstallRoot").SetValue("Path", root);
            var found = OfficeInfo.Path;
            // The test key is removed before asserting, so a failed assert leaves nothing behind
            // in the registry.
            Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\Microsoft\Office\ClickToRun");
            // Separators are unified, since the found path may be joined with backslashes.
            Assert.Equal(Path.Combine(root, "OfficeClickToRun.exe"), found?.Replace('\\', '/'));
            using (var key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\DalraNorTests\Configuration"))
            {
                key.CreateSubKey(@"16\Common\InstallRoot").SetValue("Path", root);
                // Version 15 points at a folder without OfficeClickToRun.exe, so only the version
                // 16 root can give the expected path.
                key.CreateSubKey(@"15\Common\InstallRoot").SetValue("Path", Path.Combine(root, "none"));
                key.CreateSubKey("Primary").SetValue("ProductReleaseIds", "O365ProPlusRetail");
                OfficeInfo.findOfficeInfo(key);
                Assert.Equal(Path.Combine(root, "OfficeClickToRun.exe"), OfficeInfo.Path.Replace('\\', '/'));
                Assert.Equal("Office 365 教育版、E3 等", OfficeInfo.getOfficeId(key));
            }
            Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(@"Software\DalraNorTests");
        }

        enum Plain { [Description("described")] A, B }

        [Fact]
        public void EnumHelper_descriptions()
        {
            Assert.Equal("Office 2019 家庭和学生版", EnumHelper.getDescription<OfficeInfo.OfficeID>("HomeStudent2019Retail"));
            Assert.Equal("described", EnumHelper.GetDescription(Plain.A));
            // An undefined value and a member without a Description both give null.
            Assert.Null(EnumHelper.GetDescription((Plain)7));
            Assert.Null(EnumHelper.GetDescription(Plain.B));
            Assert.Null(ExtensionMethods.EnumHelper.GetDescription(Plain.B));
            Assert.Equal("Office 365 个人版、家庭版", ExtensionMethods.EnumHelper.getDescription<OfficeInfo.OfficeID>("O365HomePremRetail"));
            // In the ExtensionMethods helper, an unknown member name throws instead.
            Assert.Throws<ArgumentException>(() => ExtensionMethods.EnumHelper.getDescription<OfficeInfo.OfficeID>("Unknown"));
        }

        [Fact]
        public void waitAccess_retries_an_IOException_and_rethrows_the_last()
        {
            foreach (var wait in new Action<Action, int, int>[] { Helper.waitAccess, Common.Utils.waitAccess })
            {
                int runs = 0;
                // With the arguments 0 and 3, the action runs three times, and the third
                // IOException reaches the caller.
                Assert.Throws<IOException>(() => wait(() => { runs++; throw new IOException(); }, 0, 3));
                Assert.Equal(3, runs);
            }
        }

        [Fact]
        public void getInstallData_stamps_the_report_in_epoch_milliseconds()
        {
            var tz = Environment.GetEnvironmentVariable("TZ");
            // A local zone away from UTC (here UTC+8) must not shift the stamp.
            Environment.SetEnvironmentVariable("TZ", "Asia/Shanghai");
            // TimeZoneInfo caches the local zone, so it must reread TZ both here and after the
            // test.
            TimeZoneInfo.ClearCachedData();
            try
            {
                var report = Log.getInstallData();
                // The stamp must be within a minute of the current UTC epoch milliseconds; an
                // eight-hour shift would fall far outside that.
                Assert.InRange(DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() - report.report_time.Value, 0, 60000);
            }
            finally
            {
                Environment.SetEnvironmentVariable("TZ", tz);
                TimeZoneInfo.ClearCachedData();
            }
        }

        [Theory]
        [InlineData("42", true)]
        [InlineData("1e3", true)]
        [InlineData("abc", false)]
        public void IsNumeric(string value, bool expected)
        {
            Assert.Equal(expected, Helper.IsNumeric(value));
            Assert.Equal(expected, Common.Utils.IsNumeric(value));
        }
    }
}
