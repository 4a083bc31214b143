/*
 * Handles JSON requests arriving over a named pipe and applies them to PowerPoint and the add-in
 * ribbon: it shows login state, fetches or reuses downloaded decks and either opens them or copies
 * their slides into the active presentation, inserts pictures and SVG from data URIs, and swaps a
 * stored picture shape for a new image. Insert results go back through the pipe as an eval message
 * that carries the id saved by the latest download request. State shared between calls:
 * cancelDownId is set by download and read by downloadDone, webClient is set by downloadFile and
 * cancelled by abort, and insertIndex counts slides inside one InsertSlide run.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using DalraNor.Common;
using DalraNor.Utils;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DalraNor.Ipc
{
    public class IpcEvent
    {
        Log Log;
        /// <summary>
        /// Id taken from the latest download request; every later downloadDone message reports it,
        /// so a new request replaces the id of any insert still running.
        /// </summary>
        private string cancelDownId;
        private NamedPipeIpc namedPipeIpc;
        /// <summary>
        /// Client of the download most recently started by downloadFile; abort cancels through it.
        /// </summary>
        public System.Net.WebClient webClient;
        /// <summary>
        /// Static, so every instance shares the picture shape that kouTuReplaceImg replaces;
        /// nothing happens until it is set.
        /// </summary>
        public static Shape koutuShape;
        private string lastMaterialPath;
        /// <summary>
        /// Offset from the current slide for the next slide InsertSlide places; it is reset to zero
        /// when each run ends.
        /// </summary>
        private int insertIndex;

        /// <summary>
        /// The member names are sent as text by downloadDone ("completed", "interrupted"), so
        /// renaming one changes what the pipe peer receives.
        /// </summary>
        public enum DownLoadState
        {
            completed,
            cancelled,
            interrupted,
        }

        /// <summary>
        /// A null pipe is accepted; downloadDone then sends nothing.
        /// </summary>
        public IpcEvent(NamedPipeIpc value)
        {
            Log = new Log();
            cancelDownId = "";
            lastMaterialPath = "";
            namedPipeIpc = value;
        }
        public void login(string data)
        {
            var jsonData = (Newtonsoft.Json.Linq.JObject)JsonConvert.DeserializeObject(data);
            login(jsonData);
        }

        /// <summary>
        /// Expects "err" plus, for "ok", data.info.photoUrl, name and isVip. Any exception in
        /// either branch, including a failed avatar download, stops the update silently and leaves
        /// whatever ribbon fields were already set. Any other "err" value changes nothing.
        /// </summary>
        public void login(JObject jsonData)
        {
            string localPngPath = Cache.CachePath.userPng;
            string localTxtPath = Cache.CachePath.userTxt;
            var err = jsonData["err"].ToString();
            String vipBtnLabel = "VIP登录 >>";
            if (err == "ok")
            {
                try
                {
                    var userPhoto = jsonData["data"]["info"]["photoUrl"].ToString();
                    var name = jsonData["data"]["info"]["name"].ToString();
                    var isVip = jsonData["data"]["info"]["isVip"].ToString();
                    // The avatar is fetched synchronously on the calling thread before the ribbon
                    // changes.
                    var image = Image.FromStream(new MemoryStream(GetBytesFromUrl(userPhoto)));
                    Image roundAvatar = DrawTransparentRoundCornerImage(image);
                    image.Dispose();
                    Globals.Ribbons.Ribbon1.user_login.Image = roundAvatar;
                    // Names longer than four characters are cut: "abcdefg" becomes "abcd..."
                    // before the fixed suffix is added.
                    if (name.Length > 4)
                    {
                        name = name.Substring(0, 4) + "...";
                    }
                    name = name + "个性自定义角标";
                    Globals.Ribbons.Ribbon1.user_login.Label = name;
                    // Newtonsoft writes a JSON boolean true as "True", which this comparison
                    // matches.
                    if (isVip == "True")
                    {
                        vipBtnLabel = "高级版已激活，点此查看会员有效期 >";
                    }
                    Globals.Ribbons.Ribbon1.vipBtn.Label = vipBtnLabel;
                }
                catch { }
            } else if (err == "logout")
            {
                try
                {
                    Globals.Ribbons.Ribbon1.user_login.Image = Properties.Resources.avatar;
                    Globals.Ribbons.Ribbon1.user_login.Label = "立即登录 >";
                    Globals.Ribbons.Ribbon1.vipBtn.Label = vipBtnLabel;
                    // Logging out also removes the cached avatar and user text files.
                    File.Delete(localPngPath);
                    File.Delete(localTxtPath);
                }
                catch { }
            }
        }

        /// <summary>
        /// args.option holds the image as base64 and args.isResize chooses the size; a missing or
        /// unparsable isResize leaves it false. The image is always written to the cache file, even
        /// when no shape is stored.
        /// </summary>
        internal void kouTuReplaceImg(string data)
        {
            var jsonData = (Newtonsoft.Json.Linq.JObject)JsonConvert.DeserializeObject(data);
            var base64 = jsonData["args"]["option"]?.ToString();
            bool isResize = false;
            bool.TryParse(jsonData["args"]["isResize"]?.ToString(),out isResize);
            string completePath = Cache.CachePath.koutuCompletePng;
            var image = Utils.Tools.base64ToImage(base64);
            using (var fs = File.Create(completePath)) image.Save(fs, image.RawFormat);
            if (koutuShape != null)
            {
                var top = koutuShape.Top;
                var left = koutuShape.Left;
                var name = koutuShape.Name;
                var width = image.Width;
                var height = image.Height;

                // False keeps the image's pixel size; true keeps the old shape's width and height.
                if (isResize)
                {
                    width = (int)koutuShape.Width;
                    height = (int)koutuShape.Height;
                }
                koutuShape.Delete();
                // The new picture takes the deleted shape's place, so a later replace acts on it.
                koutuShape = Utils.AddInInfo.app.ActiveWindow.View.Slide.Shapes.AddPicture(completePath, MsoTriState.msoFalse, MsoTriState.msoTrue, left, top, width, height);
                // The old name is copied so the new shape can still be found by it.
                koutuShape.Name = name;
            }
        }

        /// <summary>
        /// Any existing file is deleted first, then the bytes are decoded as an image and saved at
        /// that path.
        /// </summary>
        public void saveUserInfo(string fileName, byte[] content)
        {
          
            if (System.IO.File.Exists(fileName))
            {
                System.IO.File.Delete(fileName);
            }
            Image.FromStream(new System.IO.MemoryStream(content)).Save(fileName);
        }

        /// <summary>
        /// 得到一个处理圆角处理的透明背景的图片
        /// </summary>
        /// <param name="image">需要处理图片</param>
        /// <returns></returns>
        public System.Drawing.Image DrawTransparentRoundCornerImage(System.Drawing.Image image)
        {
            //创建一个模式为透明色的空白位图
            System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(image.Width, image.Height);
            //位图作画面
            System.Drawing.Graphics graphic = System.Drawing.Graphics.FromImage(bitmap);

            //在画板上用透明色填充源图片的矩形区域大小
            graphic.FillRectangle(System.Drawing.Brushes.Transparent, new System.Drawing.Rectangle(0, 0, image.Width, image.Height));

            //得到一个用于塑形区域的路径
            using (System.Drawing.Drawing2D.GraphicsPath gp = CreateRoundedRectanglePath(new System.Drawing.Rectangle(0, 0, image.Width, image.Height), image.Width / 2))
            {
                //通过画板切割出路径
                graphic.SetClip(gp);
            }
            //绘制源图片
            graphic.DrawImage(image, new System.Drawing.Rectangle(0, 0, image.Width, image.Height), new System.Drawing.Rectangle(0, 0, image.Width, image.Height), System.Drawing.GraphicsUnit.Pixel);

            graphic.Dispose();

            return bitmap;
        }

        //得到剪切的路径

        private System.Drawing.Drawing2D.GraphicsPath CreateRoundedRectanglePath(System.Drawing.Rectangle rect, int cornerRadius)
        {
            System.Drawing.Drawing2D.GraphicsPath roundedRect = new System.Drawing.Drawing2D.GraphicsPath();
            roundedRect.AddArc(rect.X, rect.Y, cornerRadius * 2, cornerRadius * 2, 180, 90);
            roundedRect.AddLine(rect.X + cornerRadius, rect.Y, rect.Right - cornerRadius * 2, rect.Y);
            roundedRect.AddArc(rect.X + rect.Width - cornerRadius * 2, rect.Y, cornerRadius * 2, cornerRadius * 2, 270, 90);
            roundedRect.AddLine(rect.Right, rect.Y + cornerRadius * 2, rect.Right, rect.Y + rect.Height - cornerRadius * 2);
            roundedRect.AddArc(rect.X + rect.Width - cornerRadius * 2, rect.Y + rect.Height - cornerRadius * 2, cornerRadius * 2, cornerRadius * 2, 0, 90);
            roundedRect.AddLine(rect.Right - cornerRadius * 2, rect.Bottom, rect.X + cornerRadius * 2, rect.Bottom);
            roundedRect.AddArc(rect.X, rect.Bottom - cornerRadius * 2, cornerRadius * 2, cornerRadius * 2, 90, 90);
            roundedRect.AddLine(rect.X, rect.Bottom - cornerRadius * 2, rect.X, rect.Y + cornerRadius * 2);
            roundedRect.CloseFigure();
            return roundedRect;
        }

        /// <summary>
        /// Synchronous HTTP GET that returns the full response body as bytes; a failed request
        /// throws to the caller.
        /// </summary>
        public byte[] GetBytesFromUrl(string url)
        {
            byte[] b;
            System.Net.HttpWebRequest req = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(url);
            System.Net.WebResponse myResp = req.GetResponse();
            System.IO.Stream stream = myResp.GetResponseStream();
            // The whole body is read, however large the picture.
            using (var ms = new System.IO.MemoryStream())
            {
                stream.CopyTo(ms);
                b = ms.ToArray();
            }
            myResp.Close();
            return b;
        }

        /// <summary>
        /// Cancels only a download that is still running; when none was started or it has finished,
        /// nothing happens.
        /// </summary>
        public void abort(String data)
        {
            if (webClient != null)
            {
                if (webClient.IsBusy)
                {
                    webClient.CancelAsync();
                    webClient.Dispose();
                }
            }
        }

        
        /// <summary>
        /// The file name carries the date and the time down to milliseconds (yyyyMMdd_HHmmssfff),
        /// so downloads made at different moments get different names in the Ppt cache folder. A
        /// "款式" download is refused before it starts unless the active presentation is saved and
        /// writable.
        /// </summary>
        public void downloadFile(String url, string type)
        {
            var cache = Cache.CacheId.Ppt;
            string fileName = "Rallevik_DownFile"+ DateTime.Now.ToString("yyyyMMdd")+"_"+ DateTime.Now.ToString("HHmmssfff");
            string cleanFilePath = Path.Combine(cache.path, fileName+".pptx");
            if (type == "款式" && !isSaveFile())
            {
                return;
            }
            // The callback given to the download helper opens or inserts the file, so handling
            // happens only after the download.
            webClient = Utils.DownLoad.DownloadFileAsync(url, cleanFilePath,()=> {
                OpenTemplate(cleanFilePath, type);
            });
        }

        /// <summary>
        /// "模板" opens the file as a separate read-only presentation with its own window; any other
        /// type copies its slides into the active presentation. If that fails, the file is handed
        /// to the shell to open with the default program, and each failure is logged.
        /// </summary>
        public void OpenTemplate(string path, string type)
        {
            if (type == "模板")
            {

                try
                {
                    Utils.AddInInfo.app.Presentations.Open(path, MsoTriState.msoTrue, MsoTriState.msoFalse, MsoTriState.msoTrue);
                }
                catch (Exception ex)
                {
                    Log.WriteLog(ex.Message, "OpenTemplateErr", "err");
                    try
                    {
                        System.Diagnostics.Process.Start(path);
                    }
                    catch (Exception e)
                    {
                        Log.WriteLog(e.Message, "DirectOpenTemplateErr", "err");
                    }
                }
            }
            else
            {
                try
                {
                    InsertSlide(path);

                }
                catch (Exception ex)
                {
                    Log.WriteLog(ex.Message, "InsertSlideErr", "err");
                    try
                    {
                        System.Diagnostics.Process.Start(path);
                    }
                    catch (Exception e)
                    {
                        Log.WriteLog(e.Message, "DirectInsertSlideErr", "err");
                    }
                }
            }
        }

        /// <summary>
        /// Sends a JavaScript eval message keyed "mcmJs" with "insertState", the state name and
        /// cancelDownId, so the peer can match the result to its request.
        /// </summary>
        public void downloadDone(DownLoadState state)
        {
            if (namedPipeIpc != null)
            {
                var msg = new Message
                {
                    channel = Message.Channel.eval,
                    key = "mcmJs",
                    args = new object[] { "insertState", state.ToString(), cancelDownId }
                };
                namedPipeIpc.SendMessage(msg);
            }
        }

        /// <summary>
        /// The clipboard needs an STA thread, so the call runs on a new thread and the caller waits
        /// for it; the true flag keeps the data after that thread ends.
        /// </summary>
        public static void SetClipboard(System.Windows.DataObject dataObject)
        {
            var thread = new System.Threading.Thread(() => System.Windows.Clipboard.SetDataObject(dataObject, true));
            thread.TrySetApartmentState(System.Threading.ApartmentState.STA);
            thread.Start();
            thread.Join();
        }

        /// <summary>
        /// Puts the SVG text and a PNG copy decoded from imgData on the clipboard, then pastes into
        /// the current slide so PowerPoint can take the SVG form. Any exception makes the state
        /// interrupted, and the finally block always reports the state.
        /// </summary>
        private void InsertSvg(String svgData, string imgData)
        {
            var state = DownLoadState.completed;
            try
            {
                var svgStream = new System.IO.MemoryStream(Encoding.UTF8.GetBytes(svgData));
               
                using (var newImgStream = new System.IO.MemoryStream())
                {
                    var dataObject = new System.Windows.DataObject();
                    dataObject.SetData("image/svg+xml", svgStream, false);
                    Utils.Tools.base64ToImage(imgData).Save(newImgStream, System.Drawing.Imaging.ImageFormat.Png);
                    dataObject.SetData("PNG", newImgStream);

                    SetClipboard(dataObject);
                }
                try
                {
                    // If PasteSpecial throws, the ribbon's PasteSourceFormatting command is run
                    // instead.
                    Utils.AddInInfo.getSlide().Shapes.PasteSpecial(PpPasteDataType.ppPasteDefault, MsoTriState.msoFalse, "", 0, "", MsoTriState.msoFalse);
                }
                catch
                {
                    Utils.AddInInfo.app.CommandBars.ExecuteMso("PasteSourceFormatting");
                }
            }
            catch (Exception ex)
            {
                state = DownLoadState.interrupted;
                Log.WriteLog(ex.Message, "AddInInfo", "download");
            }
            finally
            {
                downloadDone(state);
            }
        }

        /// <summary>
        /// When the file exists it is inserted centred on the current slide, linked and saved with
        /// the document. A missing file inserts nothing but still reports completed; an exception
        /// reports interrupted.
        /// </summary>
        private void InsertMaterial(String data, float w, float h)
        {

            var state = DownLoadState.completed;
            try
            {
                var path = Base64ToImage(data);
                if (File.Exists(path))
                {

                    using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
                    {
                        float width = w;
                        float height = h;
                        // Only when both given sizes are zero is the picture's pixel size used
                        // instead.
                        if (w == 0 && h == 0)
                        {
                            var img = Image.FromStream(fs);
                            width = img.Width;
                            height = img.Height;
                        }
                        // Sizes are treated as measured on a 1920-wide canvas. With a 960×540
                        // slide the scale is 0.5, so 800×600 becomes 400×300, placed at left
                        // (960−400)/2 = 280 and top (540−300)/2 = 120.
                        float scale = Utils.AddInInfo.app.ActivePresentation.PageSetup.SlideWidth / 1920f;
                        width *= scale;
                        height *= scale;
                        float left = Utils.AddInInfo.app.ActivePresentation.PageSetup.SlideWidth - width;
                        float top = Utils.AddInInfo.app.ActivePresentation.PageSetup.SlideHeight - height;
                        Utils.AddInInfo.app.ActiveWindow.View.Slide.Shapes.AddPicture(path, MsoTriState.msoTrue, MsoTriState.msoTrue, left / 2, top / 2, width, height);
                        lastMaterialPath = path;
                    }
                }
            }
            catch (Exception ex)
            {
                state = DownLoadState.interrupted;
                Log.WriteLog(ex.Message, "AddInInfo", "InserMaterial");
            }
            finally
            {
                downloadDone(state);
            }
        }

        /// <summary>
        /// An empty Path means the presentation has never been saved; that case and a read-only one
        /// both show a message and return false.
        /// </summary>
        public bool isSaveFile()
        {
            var appPre = Utils.AddInInfo.app.ActivePresentation;
            int pathLength = appPre.Path.Length;
            MsoTriState isReadOnly = appPre.ReadOnly;
            if (pathLength == 0 || isReadOnly == MsoTriState.msoTrue)
            {
                System.Windows.MessageBox.Show("请先保存当前演示文稿文件名，再进行插入款式操作！");
                return false;
            }
            return true;
        }

        /// <summary>
        /// The target's full name and the current slide index are read on the calling thread, and
        /// then the work runs on a new thread without waiting for it. So the caller's try/catch in
        /// OpenTemplate sees only errors raised before that thread starts.
        /// </summary>
        private void InsertSlide(String sPath)
        {
            if (!isSaveFile())
            {
                return;
            }
            var actPre = Utils.AddInInfo.app.ActivePresentation;
            var tPath = actPre.FullName;
            int slideIndex = Utils.AddInInfo.app.ActiveWindow.View.Slide.SlideIndex;

            Thread thread = new Thread(delegate ()
            {
                // An error on this thread is logged and the file opened directly, as the caller does
                // for an error before it; the alerts, the opened file and insertIndex are restored
                // either way.
                var alerts = Utils.AddInInfo.app.DisplayAlerts;
                Presentation openedPre = null;
                try
                {
                    Utils.AddInInfo.app.DisplayAlerts = PpAlertLevel.ppAlertsNone;
                    openedPre = Utils.AddInInfo.app.Presentations.Open(sPath, MsoTriState.msoTrue, MsoTriState.msoFalse, MsoTriState.msoTrue);
                    foreach (Slide slide in openedPre.Slides)
                    {
                        int layoutIndex = -1;
                        // Layout collections are 1-based, hence i + 1; layoutIndex is only tested
                        // for being negative.
                        for (int i = 0; i < openedPre.SlideMaster.CustomLayouts.Count; i++)
                        {
                            if (slide.CustomLayout.Name == openedPre.SlideMaster.CustomLayouts[i + 1].Name)
                            {
                                layoutIndex = i; break;
                            }
                        }
                        // Only a slide whose layout is not found needs one: the target's first.
                        CustomLayout customLayout = layoutIndex < 0 ? actPre.SlideMaster.CustomLayouts[1] : null;
                        if (layoutIndex < 0)
                        {
                            // Slides go in after the current one, in order: with slide 3 current,
                            // a two-slide source lands at positions 4 and 5.
                            Utils.AddInInfo.app.Presentations[tPath].Slides.AddSlide(slideIndex + insertIndex + 1, customLayout);                    
                        }
                        else
                        {
                            // A copied slide goes through the clipboard into the target, which is
                            // found again by its full name.
                            slide.Copy();
                            Utils.AddInInfo.app.Presentations[tPath].Slides.Paste(slideIndex + insertIndex + 1);
                        }       
                        insertIndex += 1;
                    }
                }
                catch (Exception ex)
                {
                    Log.WriteLog(ex.Message, "InsertSlideErr", "err");
                    try
                    {
                        System.Diagnostics.Process.Start(sPath);
                    }
                    catch (Exception e)
                    {
                        Log.WriteLog(e.Message, "DirectInsertSlideErr", "err");
                    }
                }
                finally
                {
                    openedPre?.Close();
                    insertIndex = 0;
                    Utils.AddInInfo.app.DisplayAlerts = alerts;
                }
            });
            thread.Start();
        }

        /// <summary>
        /// Expects a data URI such as "data:image/png;base64,...", where the part between "/" and
        /// ";" gives the file extension, here "png". The file name has a one-second timestamp, so
        /// two calls within the same second get the same path.
        /// </summary>
        public string Base64ToImage(string base64Str)
        {
            var imgCache = Cache.CacheId.Img;
            // 图片后缀
            // "svg+xml" gives the extension "svg".
            var suffix = base64Str.Split(',')[0].Split(';')[0].Split('/')[1].Split('+')[0];
            var time = DateTime.Now.ToString("yyyy-MM-dd_HHmmss");
            var path = imgCache.path + @"\" + time + "_img." + suffix;
            
            if (suffix.IndexOf("svg") > -1)
            {
                // The file holds the SVG text itself, decoded from the data URI.
                var sw = new StreamWriter(path, true, Encoding.UTF8);
                sw.WriteLine(Encoding.UTF8.GetString(Convert.FromBase64String(base64Str.Split(',')[1])));
                sw.Close();
              
            }
            else
            {
                var img = Utils.Tools.base64ToImage(base64Str);
                // Through a stream: Mono's GDI+ opens a path by itself, without its Windows path mapping.
                using (var fs = File.Create(path)) img.Save(fs, img.RawFormat);
            }

            return path;
        }

        /// <summary>
        /// Writes the decoded base64 bytes to path, creating or overwriting the file; any error,
        /// including bad base64, is only logged.
        /// </summary>
        private static void parseData(string path, string data)
        {
            try
            {
                FileStream fs = new FileStream(path, FileMode.Create);
                var bytes = Convert.FromBase64String(data);
                fs.Write(bytes, 0, bytes.Length);
                fs.Close();
            }
            catch (Exception ex)
            {
                Log.WriteLog(ex.Message, "saveErr", "err");
            }
        }
        
        /// <summary>
        /// "err" chooses the action: "downMaterial" inserts an SVG or raster picture, and
        /// "downTemplate" opens or inserts a deck. cancelDownId is stored before either runs so
        /// their downloadDone reports carry it. Malformed JSON, or a missing width or height for a
        /// raster picture, throws and is logged as webErr.
        /// </summary>
        public void download(String data)
        {
            try
            {
                var jsonData = (Newtonsoft.Json.Linq.JObject)JsonConvert.DeserializeObject(data);
                var type = jsonData["err"].ToString();
                var downUrl = jsonData["args"]["downUrl"]?.ToString();
                var downCacheType = jsonData["args"]["type"]?.ToString();
                var downCachePath = jsonData["args"]["downCachePath"]?.ToString();
                cancelDownId = jsonData["args"]["cancelDownId"]?.ToString();
                if (type == "downMaterial")
                {
                    var svgData = jsonData["args"]["svgData"]?.ToString();
                    if (downCacheType == "svg")
                    {
                        InsertSvg(svgData, downUrl);
                    }else
                    {//如果是常规图片素材
                        var w = (float)jsonData["args"]["width"];
                        var h = (float)jsonData["args"]["height"];
                        InsertMaterial(downUrl, w, h);
                    }
                }
                else if (type == "downTemplate")
                {                              
                    // A cached deck is reused only if it exists inside the Ppt cache folder;
                    // otherwise it is downloaded again.
                    if(!string.IsNullOrEmpty(downCachePath))
                    {
                        if (File.Exists(downCachePath) && IsInsideFolder(downCachePath, Cache.CacheId.Ppt.path))
                        {
                            OpenTemplate(downCachePath, downCacheType);
                            return;
                        }
                    }
                    downloadFile(downUrl, downCacheType);
       
                }
            }
            catch (Exception ex)
            {
                Log.WriteLog(ex.Message, "webErr", "err");
            }

        }

        /// <summary>
        /// The trailing separator stops "C:\cache" from matching "C:\cache2\a.pptx", and the match
        /// ignores case. An empty folder means the current directory, and a path that cannot be
        /// resolved gives false.
        /// </summary>
        private static bool IsInsideFolder(string path, string folder)
        {
            try
            {
                var root = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder)
                    .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Only a message whose "err" is "webErr" has its args.errMsg logged; a parse error is
        /// logged under a separate tag.
        /// </summary>
        public void webErr(String data)
        {
            try
            {
                var jsonData = (Newtonsoft.Json.Linq.JObject)JsonConvert.DeserializeObject(data);
                var target = jsonData["err"].ToString();
                if (target == "webErr")
                {
                    var content = jsonData["args"]["errMsg"].ToString();
                    Log.WriteLog(content, "WebErrTip", "err");
                }
            }
            catch (Exception ex)
            {
                Log.WriteLog(ex.Message, "WebErr", "err");
            }
        }

        public void advertBanner(String data)
        {
        }

    }
}
