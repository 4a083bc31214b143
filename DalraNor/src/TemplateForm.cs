/*
 * Runs a Miniblink web page inside a WPF window that belongs to a PowerPoint add-in, and turns the
 * messages that page raises into actions on the open presentation. The constructor sizes the
 * window, loads the page for a chosen route and registers one handler per message name. A
 * "download" message takes one of three paths: SVG images go in through the clipboard, other
 * images are decoded to a temp file and added as a picture, and files are fetched asynchronously
 * and then either opened as a presentation or inserted as slides. Most of these paths end in
 * downloadCompleteBack, which calls back into the page. The webClient field is shared with abort
 * so that a running download can be cancelled.
 */
using Config;
using DalraNor.Utils;
using Miniblink;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Office = Microsoft.Office.Interop.PowerPoint;
using System;
using System.Windows.Forms;
using System.Windows;
using System.Windows.Automation;
using System.IO;
using System.Drawing.Imaging;
using System.Drawing;
using System.Runtime.InteropServices;
using DalraNor.Common;
using System.Collections.Generic;
using Microsoft.Office.Interop.PowerPoint;
using Application = Microsoft.Office.Interop.PowerPoint.Application;
using Slide = Microsoft.Office.Interop.PowerPoint.Slide;
using Microsoft.Office.Core;
using DalraNor.WpfControl;
using System.Net;
using System.Windows.Interop;
using Microsoft.Win32;
using WinForm = System.Windows.Forms;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Text;

namespace DalraNor
{
    public class TemplateForm
    {
        Application app = null;
        private Log Log = new Log();
        String tempId = "";
        /// <summary>
        /// Main page browser, taken from webViewForm; every handler and script call below goes
        /// through it.
        /// </summary>
        public Miniblink.WebBrowser webBrowser;
        public WebViewTemplateForm webViewForm;
        private Menu menu;
        /// <summary>
        /// Holds the most recent download started by downloadFile, so that abort can cancel it.
        /// </summary>
        public WebClient webClient;
        /// <summary>
        /// Path of the last picture file that InsertMaterial added to a slide.
        /// </summary>
        String lastMaterialPath = "";
        int insertIndex;
        /// <summary>
        /// Any exception here is logged and swallowed, so the object can come back with only part
        /// of its setup done.
        /// </summary>
        public TemplateForm(Menu menu, Router router)
        {
            try
            {
                this.menu = menu;
                app = Globals.ThisAddIn.Application;
                webViewForm = new WebViewTemplateForm();
                webBrowser = webViewForm.webBrowser;
                webViewForm.Title = "slideTemplate";
                WindowManager.setOwner(webViewForm);
                resetSize();

                // Local storage and cookies are kept at fixed paths, so page state is kept between
                // windows.
                webBrowser.SetLocalStorageFullPath(Constant.LocalStoragePath);
                webBrowser.SetCookieJarFullPath(Constant.CookiePath, "rallevik");
                webBrowser.EnableHighDPISupport();


                // The route goes into the URL as a query value named by the enum member, e.g.
                // Router.icon becomes "icon".
                String url = Tools.GetPath(new Dictionary<string, string> { { "router", router.ToString() } });

                webBrowser.LoadUrl(url);
                // Sets globals the page can read: the add-in version and a type marker object.
                webBrowser.RunSafeJs("window.version='" + Constant.Version + "';window.rallevik={type:'offical'};",
                          null);

                // Each handler is keyed by the event name the page raises and receives that
                // event's payload as a JSON string.
                webBrowser.addEventListener("login", login);
                webBrowser.addEventListener("download", download);
                webBrowser.addEventListener("webErr", webErr);
                webBrowser.addEventListener("advertBanner", advertBanner);
                webBrowser.addEventListener("closePane", onClosePane);
                webBrowser.addEventListener("preview", preview);
                webBrowser.addEventListener("abort", abort);
                webBrowser.addEventListener("open", open);
                webViewForm.PreviewWebBrowser.EnableHighDPISupport();
                // When the preview popup closes, the preview page's afterHide hook runs if that
                // page defines one.
                webViewForm.webPopup.Closed += (c, e) =>
                {

                    webViewForm.PreviewWebBrowser.RunSafeJs(@"
if(window.afterHide){

window.afterHide.call(null)
}
", null);
                };

                // A download started from the preview hides the popup and clicks the element with
                // id "fv" in the main page, which hands the action to that page.
                webViewForm.OnDownload += () =>
                {
                    webViewForm.togglePopup(false);
                   
                    ExecuteScript(@"document.getElementById(""fv"").click()");
                };
            }
            catch (Exception e)
            {
                Log.WriteLog(e.Message, "templateForm", "producterr");
            }
        }
        /// <summary>
        /// Member names are used as route strings through ToString, both in the URL and in
        /// linkToWeb, so renaming a member changes the route.
        /// </summary>
        public enum Router { suit, page, photo, icon, shape, illustration };




        /// <summary>
        /// 打开
        /// </summary>
        /// <param name="data"></param>
        public void open(String data)
        {
            // Expects {"data":{"key":...}}. A missing key throws here, and this method does not
            // catch it.
            String path = ((JObject)JsonConvert.DeserializeObject(data))["data"]["key"].ToString();
            menu.openUserForm(path);
        }




        /// <summary>
        /// 终止下载
        /// </summary>
        public void abort(string data)
        {

            // Cancels only while a download is in progress; otherwise nothing happens.
            if (webClient != null && webClient.IsBusy == true)
            {
                webClient.CancelAsync();
                webClient.Dispose();
            }

        }


        /// <summary>
        /// 预览
        /// </summary>
        /// <param name="data"></param>
        public void preview(String data)
        {
            // Opens the popup to the right when there is too little room on the left, e.g. Left
            // 250 with popup width 296 gives Right, and Left 1305 gives Left.
            if (webViewForm.Left < webViewForm.webPopup.Width)
            {
                webViewForm.webPopup.Placement = PlacementMode.Right;
            }
            else
            {
                webViewForm.webPopup.Placement = PlacementMode.Left;
            }
            JObject json = (JObject)JsonConvert.DeserializeObject(data);
            String html = json["data"]["info"].ToString();
            int length;
            // A failed TryParse leaves 0, so bad pageSize or ratio values shrink the computed
            // height.
            int.TryParse(json["data"]["pageSize"].ToString(), out length);
            double pwratio;
            double.TryParse(json["data"]["ratio"].ToString(), out pwratio);
            bool restrict;
            bool.TryParse(json["data"]["restrict"].ToString(), out restrict);
            // The restrict flag from the page is stored as the view model's isVip.
            webViewForm.viewModel.isVip = restrict;
            double width = webViewForm.webPopup.Width;
            double height = webViewForm.Height;
            // Each page takes the inner width (popup width minus 24) times the ratio, plus 12 per
            // page, plus 12, plus a fixed 98. For width 296, ratio 0.5625 and 3 pages: 153*3 + 48
            // + 98 = 605, below 670, so the popup is 605 high.
            double popHeight = ((width - 24) * pwratio) * length + (12 + 12 * length) + 56 + 40 + 2;
            if (popHeight < height)
            {
                webViewForm.webPopup.Height = popHeight;
            }
            else
            {
                webViewForm.webPopup.Height = height;
            }
            // Loads new content every time but opens the popup only if it is closed, so repeated
            // previews just replace what is shown.
            webViewForm.PreviewWebBrowser.LoadHtml(html);
            if (!webViewForm.webPopup.IsOpen)
            {
                webViewForm.togglePopup(true);
            }
        }
        /// <summary>
        /// Downloads go to a folder named by the time to the second, and each file is named by the
        /// time to the hundredth. Every download is saved with a .ppt extension whatever its type.
        /// </summary>
        public void downloadFile(String url, String type)
        {
            String cacheDir = Cache.CacheId.Temp;
            Cache.CheckDir(cacheDir, true);

            // Relative, so the file lands under the cache folder, in a folder made for it.
            String file_name = @"Download\" + DateTime.Now.ToString("yyyyMMddHHmmss") + @"\" + DateTime.Now.ToString("yyyyMMddHHmmssff");
            String path = Path.Combine(cacheDir, file_name + ".ppt");
            Cache.CheckDir(Path.GetDirectoryName(path), true);
            // Image downloads need a presentation that is saved and not read-only; otherwise the
            // page is told the download is done and nothing is fetched.
            if (type == "img" && !isSaveFile())
            {
                downloadCompleteBack();
                return;
            }
            // The completion callback moves to the browser's UI thread through Invoke before
            // handling the file.
            webClient = DownLoad.DownloadFileAsync(url, path, () =>
            {
                if (webBrowser.InvokeRequired)
                {
                    webBrowser.Invoke(
                       new Action<String, String, String>(DownloadCompleted),
                       new object[] { url, type, path });
                }
            });

        }



        /// <summary>
        /// 下载完成后
        /// </summary>
        /// <param name="url"></param>
        /// <param name="type"></param>
        /// <param name="path"></param>
        public void DownloadCompleted(String url, String type, String path)
        {
            // "ppt" files are opened in a separate application instance created from a fixed COM
            // class id, read-only and with a window. If that fails, the file is opened through the
            // shell.
            if (type == "ppt")
            {
                try
                {

                    Application app = (Application)
               System.Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("{91493441-5A91-11CF-8700-00AA0060263B}")));
                    app.Presentations.Open(path, MsoTriState.msoTrue, MsoTriState.msoFalse, MsoTriState.msoTrue);
                    downloadCompleteBack();
                }
                catch (Exception e)
                {
                    Log.WriteLog(e.Message, "openPpt", "error");
                    try
                    {
                        System.Diagnostics.Process.Start(path);
                    }
                    catch (Exception ex)
                    {
                        Log.WriteLog(ex.Message, "openPpt", "error");
                    }
                }
            }
            else
            {
                try
                {
                    // Any other type inserts the file's first slide into the active presentation
                    // and then notifies the page.
                    InsertSlide(path);
                    downloadCompleteBack();
                }
                catch (Exception e)
                {
                    Log.WriteLog(e.Message, "openPpt", "error");
                    try
                    {

                        System.Diagnostics.Process.Start(path);
                    }
                    catch (Exception ex)
                    {
                        Log.WriteLog(ex.Message, "openPpt", "error");
                    }
                }
            }
        }
        /// <summary>
        /// 窗口宽高
        /// </summary>
        private void resetSize()
        {

            // Window is 370x670 and never smaller. Top sits at 15% of screen height and left at
            // 68% of screen width, e.g. 1305.6 on a 1920-wide screen. The popup is 80% of the
            // window width (296).
            double screenHeight = SystemParameters.PrimaryScreenHeight;
            double screenWidth = SystemParameters.PrimaryScreenWidth;


            double windowHeight = 670;
            double windowWidth = 370;
            double windowTop = screenHeight * 0.15;//距离屏幕上方的距离
            double windowLeft = screenWidth - (screenWidth * 0.32);//距离屏幕左方的距离


            webViewForm.Height = windowHeight;//窗体高
            webViewForm.Width = windowWidth;//窗体宽
            webViewForm.MinHeight = windowHeight;//窗体最小高度
            webViewForm.MinWidth = windowWidth;//窗体最小宽度
            webViewForm.Left = windowLeft;//窗体距离屏幕左方的位置
            webViewForm.Top = windowTop;//窗体距离屏幕上方的位置
            webViewForm.WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;

            webViewForm.webPopup.Height = windowHeight;
            webViewForm.webPopup.Width = windowWidth * 0.8;
            webViewForm.webPopup.VerticalAlignment = VerticalAlignment.Top;

        }



        /// <summary>
        /// 跳转
        /// </summary>
        /// <param name="router"></param>
        public void linkToWeb(Router router)
        {
            try
            {
                // The route name is placed into a router push call, e.g. Router.photo gives
                // push('photo').
                String js = string.Format(@"window.router.router.push('{0}');", router);
                ExecuteScript(js);
            }
            catch (Exception e)
            {
                Log.WriteLog(e.Message, "linkToWeb", "error");
            }

        }

        /// <summary>
        /// 执行scrpit
        /// </summary>
        /// <param name="code"></param>
        private void ExecuteScript(String code)
        {
            try
            {
                // Script errors are logged rather than thrown, so callers go on after a failed
                // call.
                webBrowser.RunJs(code);
            }
            catch (Exception e)
            {
                Log.WriteLog(e.Message, "ExecuteScript", "error");
            }
        }
        //执行后回调
        public void downloadCompleteBack()
        {
            // tempId is joined into the script as raw JavaScript text.
            ExecuteScript("window.currentIdDownloadCallback(" + tempId + ")");
        }
        /// <summary>
        /// 插入svg
        /// </summary>
        /// <param name="svgData"></param>
        /// <param name="imgData"></param>
        private void InsertSvg(String svgData, String imgData)
        {
            try
            {
                // The clipboard gets two formats: the SVG markup as an Office drawing format and a
                // PNG rendered from imgData. The paste then uses whichever format PowerPoint
                // accepts.
                MemoryStream stream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(svgData));
                using (MemoryStream ms = new MemoryStream())
                {
                    System.Windows.DataObject data = new System.Windows.DataObject();
                    data.SetData("image/x-vnd.ms-office.drawing+xml", stream, false);
                    Tools.base64ToImage(imgData).Save(ms, ImageFormat.Png);
                    data.SetData("PNG", ms);  // 设置成word可共享的图片格式
                    System.Windows.Clipboard.SetDataObject(data, true);
                }
                try
                {
                    // If the paste-special call throws, the ribbon command for pasting with source
                    // formatting is used instead. The finally block notifies the page in every
                    // case.
                    AddInInfo.getSlide().Shapes.PasteSpecial(PpPasteDataType.ppPasteDefault, MsoTriState.msoFalse, "", 0, "", MsoTriState.msoFalse);
                }
                catch
                {
                    AddInInfo.app.CommandBars.ExecuteMso("PasteSourceFormatting");
                }
            }
            catch (Exception e)
            {
                Log.WriteLog(e.Message, "svgpicture", "error");
            }
            finally
            {
                downloadCompleteBack();
            }
        }
        /// <summary>
        /// 插入素材
        /// </summary>
        /// <param name="data"></param>
        private void InsertMaterial(String data, float w, float h)
        {
            try
            {
                // The data URI is written to a temp file first, because AddPicture takes a path.
                String path = Base64ToImage(data);
                if (File.Exists(path))
                {
                    using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
                    {
                        float width = w;
                        float height = h;
                        // When both sizes are 0, the image's own pixel size is used.
                        if (w == 0 && h == 0)
                        {
                            System.Drawing.Image img = System.Drawing.Image.FromStream(fs);
                            width = img.Width;
                            height = img.Height;
                        }
                        // Sizes are treated as a 1920-wide design and scaled to the slide. On a
                        // 960x540 slide a 400x300 image becomes 200x150, placed at left
                        // (960-200)/2=380 and top (540-150)/2=195, so it sits centered.
                        float scale = app.ActivePresentation.PageSetup.SlideWidth / 1920;
                        width *= scale;
                        height *= scale;
                        float left = app.ActivePresentation.PageSetup.SlideWidth - width;
                        float top = app.ActivePresentation.PageSetup.SlideHeight - height;
                        Slide s = app.ActiveWindow.View.Slide;
                        s.Shapes.AddPicture(path, MsoTriState.msoTrue, MsoTriState.msoTrue, left / 2, top / 2, width, height);
                        lastMaterialPath = path;

                    }
                }
            }
            catch (Exception e)
            {
                Log.WriteLog(e.Message, "svgpicture", "error");
            }
            finally
            {
                downloadCompleteBack();
            }
        }
        /// <summary>
        /// 是否保存
        /// </summary>
        /// <returns></returns>
        public bool isSaveFile()
        {
            // An empty Path means the presentation has never been saved. In that case, or when it
            // is read-only, the user is told to save first and false is returned.
            Presentation presentation = app.ActivePresentation;
            int pathLen = presentation.Path.Length;
            MsoTriState isRead = presentation.ReadOnly;
            if (pathLen == 0 || isRead == MsoTriState.msoTrue)
            {
                System.Windows.MessageBox.Show("请先保存文档后再进行此功能!");
                return false;
            }
            else
            {
                return true;
            }
        }
        /// <summary>
        /// 文件插入
        /// </summary>
        /// <param name="path"></param>
        private void InsertSlide(String path)
        {
            // The slide goes after the current one.
            insertIndex = app.ActiveWindow.View.Slide.SlideIndex;
            // Inserts slide 1 of the file after the current slide's index.
            app.ActivePresentation.Slides.InsertFromFile(path, insertIndex, 1, 1);
        }

        /// <summary>
        /// base64字符创转图片
        /// </summary>
        /// <param name="base64Str"></param>
        public String Base64ToImage(string base64Str)
        {
            String imgPath = Cache.CacheId.Temp;
            Cache.CheckDir(imgPath, true);
            // "svg+xml" gives the extension "svg".
            String format = base64Str.Split(',')[0].Split(';')[0].Split('/')[1].Split('+')[0];
            // Rejects an empty subtype or one that is not a valid file name, before it becomes
            // part of a path.
            if (format.Length == 0 || format.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                throw new ArgumentException("Invalid image format: " + format);
            }
            String fileName = DateTime.Now.ToString("yyyyMMddHHmmssff");
            String path = imgPath + "\\" + fileName + "." + format;
            // SVG data is decoded to text and written as UTF-8; any other format is decoded to an
            // image and saved.
            if (format.IndexOf("svg") > -1)
            {
                // The file holds the SVG text itself, decoded from the data URI.
                StreamWriter sw = new StreamWriter(path, true, System.Text.Encoding.UTF8);
                sw.WriteLine(System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(base64Str.Split(',')[1])));
                sw.Close();
            }
            else
            {
                Tools.base64ToImage(base64Str).Save(path);
            }
            return path;
        }



        /// <summary>
        /// ppt加载
        /// </summary>
        /// <param name="path"></param>
        /// <param name="data"></param>
        private static void parseData(String path, String data)
        {
            try
            {
                // FileMode.Create overwrites any existing file at path. Bad base64 is only logged.
                FileStream fileStream = new FileStream(path, FileMode.Create);
                byte[] pBase64 = Convert.FromBase64String(data);
                fileStream.Write(pBase64, 0, pBase64.Length);
                fileStream.Close();
              
            }
            catch (Exception e)
            {
                Log.WriteLog(e.Message, "downloadFile", "error");
            }
        }


        public void login(String data)
        {
            // Passes the raw JSON payload straight through.
            UserForm.login(data);
        }

        /// <summary>
        /// 下载文件
        /// </summary>
        /// <param name="data"></param>
        public void download(String data)
        {
            try
            {
                // Expects {"type":..., "data":{url, fileType, svgData, width, height}}. For
                // images, url carries a base64 data URI rather than a web address.
                JObject json = (JObject)JsonConvert.DeserializeObject(data);
                String typeStr = json["type"].ToString();
                String url = json["data"]["url"]?.ToString();
                String type = json["data"]["fileType"]?.ToString();
                if (typeStr == "image")
                {
                    String svg = json["data"]["svgData"]?.ToString();
                    if (!String.IsNullOrEmpty(svg))
                    {
                        InsertSvg(svg, url);
                    }
                    else
                    {
                        // A missing width or height throws here, and the catch below then logs and
                        // notifies the page.
                        float w = (float)json["data"]["width"];
                        float h = (float)json["data"]["height"];
                        InsertMaterial(url, w, h);
                    }
                }
                else if (typeStr == "file")
                {
                    // A typeStr other than "image" or "file" does nothing and sends no callback.
                    downloadFile(url, type);
                }
            }
            catch (Exception e)
            {

                Log.WriteLog(e.Message, "download", "error");
                downloadCompleteBack();
            }

        }
        /// <summary>
        /// web端错误
        /// </summary>
        /// <param name="data"></param>
        public void webErr(String data)
        {
            try
            {
                JObject json = (JObject)JsonConvert.DeserializeObject(data);
                // Only errors of type "download" are logged; all others are ignored.
                if (json["type"].ToString() == "download")
                {
                    Log.WriteLog(json["data"]["value"].ToString(), "webErr", "error");
                }
            }
            catch (Exception e)
            {

                Log.WriteLog(e.Message, "webErr", "error");
            }
        }



        /// <summary>
        /// 广告
        /// </summary>
        /// <param name="data"></param>
        public void advertBanner(String data)
        {


        }

        public void closePane() {
            webViewForm.Close();
        }
        /// <summary>
        /// 关闭
        /// </summary>
        void onClosePane(String p)
        {
            // Adapts closePane to the event-handler signature; the payload is ignored.
            closePane();
        }
    }
}
