/*
 * Hosts a Miniblink web page in a WPF window and answers messages the page sends back. The
 * constructor sizes the window, points local storage and cookies at configured paths, loads the
 * page, and registers three handlers. The login handler updates the Office ribbon's user button
 * and VIP label, or resets them on logout. linkToPath and changePath send the page a script that
 * opens a different page. The static image helpers turn a downloaded avatar into a round-clipped
 * bitmap for the ribbon.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Net;
using DalraNor.Utils;
using Miniblink;
using Newtonsoft.Json;
using DalraNor.Common;
using Newtonsoft.Json.Linq;
using System.Drawing;
using System.Drawing.Drawing2D;
using DalraNor.WpfControl;

namespace DalraNor
{
    public class UserForm
    {
        public Miniblink.WebBrowser webBrowser;
        public WebViewForm webViewForm;

        /// <summary>
        /// The path is resolved through Tools.GetPath before loading. Each "han$" listener receives
        /// the page's message as a JSON string.
        /// </summary>
        public UserForm(string path)
        {
            webViewForm = new WebViewForm();
            webBrowser = webViewForm.webBrowser;
            webViewForm.Title = "按键白";
            resetSize();
            webBrowser.SetLocalStorageFullPath(Config.Constant.LocalStoragePath);
            webBrowser.SetCookieJarFullPath(Config.Constant.CookiePath, "cookie.dat");
            webBrowser.EnableHighDPISupport();//启用高分屏支持
            string url = DalraNor.Utils.Tools.GetPath(path);
            webBrowser.LoadUrl(url);
            //注意命名规范，han## 为插件自己端事件监听，han$$事件为原来旧的jsb事件
            webBrowser.addEventListener("han$login", login, "onJSBcalled");
            webBrowser.addEventListener("han$gh", gh, "onJSBcalled");
            webBrowser.addEventListener("han$openUrl", openUrl, "onJSBcalled");
            WindowManager.setOwner(webViewForm);
        }
        /// <summary>
        /// The data must hold detail.url. Only absolute http or https addresses are opened;
        /// relative paths, other schemes and empty values are ignored.
        /// </summary>
        private void openUrl(string data) {
            JObject json = (JObject)JsonConvert.DeserializeObject(data);
            string url = json["detail"]["url"].ToString();
            Uri uri;
            if (!string.IsNullOrEmpty(url)
                && Uri.TryCreate(url, UriKind.Absolute, out uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                DalraNor.Common.Utils.OpenUrl(url);
            }
        }
        /// <summary>
        /// The window starts at its 700 by 550 minimum and cannot be resized smaller. Top and Left
        /// both use 15% of the primary screen height, so a 1080-pixel-high screen gives 162 on each
        /// side.
        /// </summary>
        private void resetSize() {
            var height = SystemParameters.PrimaryScreenHeight;
            var width = SystemParameters.PrimaryScreenWidth;
            double minWidth = 700f;
            double minHeight = 550f;
            double margin = height *0.15;
            var pane = webViewForm;
            pane.Height = minHeight;
            pane.Width = minWidth;
            pane.MinHeight = minHeight;
            pane.MinWidth = minWidth;
            pane.Top = margin;
            pane.Left = margin;
            // Manual placement is needed for WPF to honour the Top and Left values set above.
            pane.WindowStartupLocation = WindowStartupLocation.Manual;
        }
        /// <summary>
        /// The action field picks the branch, and any other value does nothing. A failed avatar
        /// download or decode throws out of the login branch before any ribbon field changes.
        /// </summary>
        public static void login(string data)
        {
            //设置本地存储数据
            string path = System.Environment.GetEnvironmentVariable("appdata") + "\\db_cache\\resources\\";
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            string fileName = path + Config.Constant.UserInfo;
            string vipPath = path + Config.Constant.VipInfo;
            JObject result = (JObject)JsonConvert.DeserializeObject(data);
            string type = result["action"].ToString();
            string vipTitle = "默认";
            // The JSON must have detail.userInfo with headimage, truename and good, or the
            // indexers fail.
            if (type == "login")
            {
                string headimage = result["detail"]["userInfo"]["headimage"].ToString();
                string truename = result["detail"]["userInfo"]["truename"].ToString();
                string vip = result["detail"]["userInfo"]["good"].ToString();
                Image imageInfo;
                // The source image is disposed once it has been copied into the new round bitmap,
                // so the ribbon keeps only the copy.
                using (Image source = Image.FromStream(new MemoryStream(GetBytesFromUrl(headimage)))) imageInfo = DrawTransparentRoundCornerImage(source);
                Globals.Ribbons.Ribbon1.user_login.Image = imageInfo;
                // Names longer than four characters are cut short, so "abcdefg" becomes "abcd...",
                // and a newline is then added.
                if (truename.Length > 4) {
                    truename = truename.Substring(0,4)+"...";
                }
                truename = truename + "\n";
                Globals.Ribbons.Ribbon1.user_login.Label = truename;
                // A JSON true becomes the text "True" and matches here. Any other value keeps the
                // default title.
                if (vip == true.ToString()) {
                    vipTitle = "vip";
                }

                Globals.Ribbons.Ribbon1.vipBtn.Label = vipTitle;
            }
            else if (type == "logout")
            {
                // The ribbon is reset before the files are deleted, so the labels are already
                // reset if a later step throws. Every exception is swallowed.
                try
                {
                    Globals.Ribbons.Ribbon1.user_login.Image = DalraNor.Properties.Resources.avatar;
                    Globals.Ribbons.Ribbon1.user_login.Label = "登录";
                    Globals.Ribbons.Ribbon1.vipBtn.Label = vipTitle;
                    // File.Delete does not throw when the file is already missing.
                    File.Delete(fileName);
                    File.Delete(vipPath);
                    Tools.CleanBrowserData();
                }
                catch
                { }

            }
        }
        /// <summary>
        /// The path is placed directly between quotes in a bridge "cmd" event with action openPage.
        /// A script failure is logged by its message only.
        /// </summary>
        public void linkToPath(string path)
        {
            try
            {
                //加载更多
                string jsstr = "bkb.bridge.emit(\"cmd\", {\"action\":\"openPage\", \"detail\":{\"url\":\"" + path + "\"}})";
                webBrowser.RunJs(jsstr);            
            }
            catch (Exception e)
            {
                Log.WriteLog(e.Message);
            }
        }
        /// <summary>
        /// Any existing file is removed first. The bytes must decode as an image, or FromStream
        /// throws.
        /// </summary>
        public static void saveUserInfo(string fileName, byte[] content)
        {
            //只有一句话：如果存在就删除
            if (File.Exists(fileName)) File.Delete(fileName);
            System.Drawing.Image.FromStream(new System.IO.MemoryStream(content)).Save(fileName);
        }
        public void changePath(string path)
        {
            try
            {
                string jsstr = "bkb.bridge.emit(\"cmd\", {\"action\":\"openPage\", \"detail\":{\"url\":\"" + path + "\"}})";
                webBrowser.RunJs(jsstr);    
            }
            catch (Exception e)
            {
                Log.WriteLog(e.Message);
            }
        }
        /// <summary>
        /// The clip radius is half the width, so each corner arc is as wide as the image. A square
        /// 100 by 100 avatar therefore comes out as a full circle, and pixels outside the clip stay
        /// transparent.
        /// </summary>
        public static Image DrawTransparentRoundCornerImage(Image image)
        {
            Bitmap bitmap = new Bitmap(image.Width, image.Height);
            Graphics g = Graphics.FromImage(bitmap);
            g.FillRectangle(Brushes.Transparent, new Rectangle(0, 0, image.Width, image.Height));
            // Disposing the path is fine once SetClip has copied it into the Graphics clip region.
            using (GraphicsPath path = CreateRoundedRectanglePath(new Rectangle(0, 0, image.Width, image.Height), image.Width / 2))
            {
                // 设置绘图区域
                g.SetClip(path);
            }
            // 绘制原始图片
            g.DrawImage(image, new Rectangle(0, 0, image.Width, image.Height),
                                      new Rectangle(0, 0, image.Width, image.Height), GraphicsUnit.Pixel);
            g.Dispose();
            return bitmap;
        }
        /// <summary>
        /// Builds the path clockwise from the top-left corner: one arc of diameter 2r for each
        /// corner, joined by straight edges, then closed.
        /// </summary>
        private static GraphicsPath CreateRoundedRectanglePath(System.Drawing.Rectangle rect, int cornerRadius)
        {
            GraphicsPath roundedRect = new GraphicsPath();
            roundedRect.AddArc(rect.X, rect.Y, cornerRadius * 2, cornerRadius * 2, 180, 90);
            roundedRect.AddLine(rect.X + cornerRadius, rect.Y, rect.Right - cornerRadius * 2, rect.Y);
            roundedRect.AddArc(rect.X + rect.Width - (cornerRadius * 2), rect.Y, cornerRadius * 2, cornerRadius * 2, 270, 90);
            roundedRect.AddLine(rect.Right, rect.Y + cornerRadius * 2, rect.Right, rect.Y + rect.Height - cornerRadius * 2);
            roundedRect.AddArc(rect.X + rect.Width - (cornerRadius * 2), rect.Y + rect.Height - (cornerRadius * 2), cornerRadius * 2, cornerRadius * 2, 0, 90);
            roundedRect.AddLine(rect.Right - cornerRadius * 2, rect.Bottom, rect.X + cornerRadius * 2, rect.Bottom);
            roundedRect.AddArc(rect.X, rect.Bottom - (cornerRadius * 2), cornerRadius * 2, cornerRadius * 2, 90, 90);
            roundedRect.AddLine(rect.X, rect.Bottom - cornerRadius * 2, rect.X, rect.Y + cornerRadius * 2);
            roundedRect.CloseFigure();
            return roundedRect;
        }
        public static byte[] GetBytesFromUrl(String url)
        {
            byte[] b;
            HttpWebRequest myReq = (HttpWebRequest)HttpWebRequest.Create(url);
            WebResponse myResp = myReq.GetResponse();
            // The whole body is read, however large the picture.
            using (MemoryStream ms = new MemoryStream())
            {
                myResp.GetResponseStream().CopyTo(ms);
                b = ms.ToArray();
            }
            myResp.Close();
            return b;
        }
        /// <summary>
        /// The old file is deleted first, so append mode creates a new file. It ends up holding
        /// only the UTF-8 bytes of the data, with no byte order mark.
        /// </summary>
        private static void parseData(string path, string data)
        {
            //检测文件，存在的删除
            if (File.Exists(path))
            {
                File.Delete(path);
            }
            byte[] bt = System.Text.Encoding.UTF8.GetBytes(data);
            using (FileStream file = new FileStream(path, FileMode.Append))
            {
                file.Write(bt, 0, bt.Length);
            }
        }
        public void closePane() {
            webViewForm.Close();
        }
        /// <summary>
        /// The payload is ignored and the host window is closed.
        /// </summary>
        private void gh(string p) {
            closePane();
        }
    }
}
