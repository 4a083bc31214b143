/*
 * Builds the add-in's PowerPoint ribbon tab and handles its buttons. On load it sets the tab
 * label, clears cached files, checks a remote ini file for a newer version, pads the button labels
 * and starts the named-pipe IPC. Most buttons turn into a route or script call sent over that pipe
 * through sendMessage. Others act on the active presentation through AddInInfo.app, or start
 * external programs and windows. The fields notifyIcon1, logForm, pictureJigsaw and toolBoxProcess
 * persist between clicks, so a repeated click reuses a window or process. Close and Dispose both
 * release the pipe and the tray icon.
 */
using Microsoft.Office.Tools.Ribbon;
using Microsoft.Office.Interop.PowerPoint;
using Microsoft.Office.Core;
using System.Windows.Forms;
using System;
using System.Drawing;
using DalraNor.WpfControl;
using DalraNor.Common;
using System.Diagnostics;
using DalraNor.Utils;
using System.Runtime.InteropServices;
using System.Text;
using System.IO;
using Microsoft.Office.Interop;
using DalraNor.Ipc;
using Microsoft.Office.Tools;
using Request = DalraNor.Utils.Request;
using Shape = Microsoft.Office.Interop.PowerPoint.Shape;
using Slide = Microsoft.Office.Interop.PowerPoint.Slide;
using Message = DalraNor.Ipc.Message;
using static DalraNor.Common.ParseIni;
using MsoTriState = Microsoft.Office.Core.MsoTriState;

namespace DalraNor
{
    public partial class Menu : RibbonBase
    {
        /// <summary>
        /// Holds the one log window; null or a disposed form means other_log_Click must build a new
        /// one.
        /// </summary>
        private logForm logForm;
        private dynamic pictureJigsaw; // a WPF window: typed dynamic so the ribbon class loads where WPF is absent
        /// <summary>
        /// Stays set after the toolbox exits, so toolbox_Click can call Start again with the same
        /// StartInfo.
        /// </summary>
        Process toolBoxProcess;
        /// <summary>
        /// Wraps a raw window handle as IWin32Window, the owner type that WinForms dialogs and
        /// forms accept.
        /// </summary>
        public class WindowHandle : IWin32Window
        {
            private IntPtr _hwnd;

            public WindowHandle(IntPtr handle)
            {
                _hwnd = handle;
            }

            public IntPtr Handle
            {
                get { return _hwnd; }
                set { _hwnd = value; }
            }
        }

        /// <summary>
        /// TLS 1.2 is set before any other step so the update check's HTTP request can use it. The
        /// IPC pipe starts last, after the labels are final.
        /// </summary>
        private void Ribbon1_Load(object sender, RibbonUIEventArgs e)
        {
            try
            {
                // This sets the process-wide ServicePointManager value, so it applies to every
                // later HttpWebRequest connection in the add-in, not only the update check.
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

                // French system language gets the short tab label; every other language gets the
                // longer one.
                initTabLabel();// 中英界面转换
                // Failures are logged inside deleteExpiredTemp, so a cache error does not stop the
                // rest of the load.
                deleteExpiredTemp();// 清理过期的临时文件

                // 通知栏设置
                NotifyIconLoad();

                // This must run only once, because each call appends two more spaces to every
                // button label.
                initMenuLabel();//生成菜单

                if (Env.isDebug)
                {
                    // This runs after initMenuLabel so "-Beta" is appended to the finished tab
                    // label.
                    tab1.Label += "-Beta";
                }
                // An exception in any earlier step jumps to the catch and skips this call, so Load
                // then never starts the pipe.
                IpcApp.Start();
            }
            catch (Exception err)
            {
                // Only the message is logged, and the ribbon stays loaded with whatever steps
                // finished before the throw.
                Log.WriteLog(err.Message);
            }

        }

        private void initTabLabel() {
            // This is an exact, case-sensitive string comparison, so only the lowercase form
            // "fr-fr" picks the short label.
            if (SystemInfo.osLanguage == "fr-fr")
            {
                tab1.Label = "DalraNor";
            } else {
                tab1.Label = "DalraNor PPT";
            }
        }

        private void NotifyIconLoad()
        {
            // The icon stays hidden unless the update check below finds a newer version.
            notifyIcon1.Visible = false;
            NotifyIconCheckUpdate();
        }

        /// <summary>
        /// This compares the locally stored version with the version in the remote ini file's
        /// Updater section. The tray balloon shows only when the remote version is greater.
        /// </summary>
        private void NotifyIconCheckUpdate()
        {
            try
            {
                // Without local updater data, no request is made and the tray icon is never shown.
                if (localUpdater.hasData)
                {
                    string path = localUpdater.getConfig("path");
                    string version = localUpdater.getConfig("version");
                    // The callback gets the response and parses its text as ini content, then
                    // reads the Updater section.
                    Request.Get(path, request =>
                    {
                        ParseIni parseIni = new ParseIni(request.ToString(), false);
                        parseIni.setMainKey("Updater");
                        string newVersion = parseIni.getConfig("version");
                        // newVersion is the remote value and version is the local one, so the
                        // balloon shows only when the remote value is greater.
                        if (IsGtVersion(newVersion, version))
                        {
                            // The tray icon is made visible before ShowBalloonTip is called, and
                            // hidden again only once the balloon has closed.
                            notifyIcon1.Visible = true;
                            notifyIcon1.ShowBalloonTip(0);
                            notifyIcon1.Text = notifyIcon1.BalloonTipText;
                            // This replaces the icon set by the designer with Ppt.ico from
                            // Env.CurrentDirectory; a missing file makes the Icon constructor
                            // throw.
                            notifyIcon1.Icon = new System.Drawing.Icon(Env.CurrentDirectory + @"\Ppt.ico");
                            // The handler hides the icon again, and it is added once per update
                            // found.
                            notifyIcon1.BalloonTipClosed += (s, e) => notifyIcon1.Visible = false;
                        }
                    });
                }
            }
            catch (Exception err) {
                Log.WriteLog(err.Message);
            }

        }
        /// <summary>
        /// Parts are compared numerically from the left, and the first part that differs decides.
        /// For example, "1.2.10" against "1.2.9" is true, and "1.3" against "1.3.0" is false. A new
        /// version with more parts than the old one treats the missing old parts as 0, so
        /// "1.2.1" against "1.2" is true. A part that is not a number throws FormatException.
        /// </summary>
        public bool IsGtVersion(string newVersion, string oldVersion)
        {
            // The versions are split on '.' only, so "1.2.3" gives three parts and a value with no
            // dot gives one part.
            char c = '.';
            string[] newList = newVersion.Split(c);
            string[] oldList = oldVersion.Split(c);
            bool isGt = false;
            var newListLength = newList.Length;
            var oldListLength = oldList.Length;
            // The loop runs over the new version's parts only, so extra old parts are ignored:
            // "1.2" against "1.2.5" runs two equal steps and returns false.
            for (int i = 0; i < newListLength; i++)
            {
                // Trim lets parts with surrounding spaces parse, such as " 2".
                int newPart = int.Parse(newList[i].Trim());
                // A missing old part counts as 0.
                int oldPart = i >= oldListLength ? 0 : int.Parse(oldList[i].Trim());
                // A smaller part ends the loop with false: "1.1.9" against "1.2.0" stops at index
                // 1 because 1 < 2.
                if (newPart < oldPart)
                {
                    break;
                }
                else if (newPart > oldPart)
                {
                    isGt = true;
                    break;
                }
            }
            return isGt;
        }

        /**
         * 后续的方法是为了保证关闭时，托盘图标能够第一时间消失
         **/
        public void NotifyIconDispose()
        {
            // Both menu_Close and Dispose call this, so it can run twice on the same icon.
            if (notifyIcon1 != null)
                notifyIcon1.Dispose();
        }

        /// <summary>
        /// The pipe is disposed first and the tray icon second, so the icon disappears as soon as
        /// the ribbon closes. Any exception is ignored so that closing always finishes.
        /// </summary>
        private void menu_Close(object sender, EventArgs e)
        {
            try
            {
                // The null-conditional call covers the case where the pipe was never created.
                IpcApp.namedPipeIpc?.Dispose();
                NotifyIconDispose();
            }
            catch (Exception err)
            { }


        }

        /// <summary>
        /// Two spaces are appended to the label of every RibbonButton. Menus and boxes are skipped.
        /// </summary>
        private void initMenuLabel()
        {
            // Only the direct items of each group are visited, so buttons inside menu1 and envMenu
            // keep their labels unchanged.
            foreach (RibbonGroup group in tab1.Groups) {
                foreach (var control in group.Items)
                {
                    RibbonButton button = control as RibbonButton;
                    if (button != null) {
                        button.Label = button.Label + "  ";
                    }
                }
            }
        }

        /// <summary>
        /// A cached avatar is used only if GDI+ can load it, and then it is cropped round. When no
        /// cached file exists, the login placeholder from the resource folder is used.
        /// </summary>
        private void initUserImg()
        {
            // A cached file that fails the GDI+ check leaves the current user_login image in
            // place.
            var cachedAvatar = Cache.CachePath.userPng;
            if (System.IO.File.Exists(cachedAvatar))
            {
                var isValidImg = Tools.IsValidGDIPlusImage(cachedAvatar);
                if (isValidImg) { 
                    // The radius passed is half the image width, so a square avatar is clipped to
                    // a round shape.
                    var img = DrawTransparentRoundCornerImage(System.Drawing.Image.FromFile(cachedAvatar));
                    Globals.Ribbons.Ribbon1.user_login.Image = img;
                }
            }
            else
            {
                // The placeholder path climbs one folder above the add-in's base directory into
                // resource\image.
                var img = System.Drawing.Image.FromFile(System.AppDomain.CurrentDomain.BaseDirectory + @"..\resource\image\need_login.png");
                Globals.Ribbons.Ribbon1.user_login.Image = img;
            }
        }

        //删除过期的临时文件
        private void deleteExpiredTemp()
        {
            try
            {
                // Errors are logged and not rethrown, so Ribbon1_Load goes on to the next step.
                Cache.CleanAll();
            }
            catch (Exception err)
            {
                Log.WriteLog(err.Message);
            }
        }

        //插入帮助文档
        private void insertHelpDocument()
        {
            // The guide is looked up next to the add-in's base directory, and nothing happens when
            // it is missing.
            string path = System.AppDomain.CurrentDomain.BaseDirectory + @"DalraNor使用指南.pptx";
            if (System.IO.File.Exists(path))
            {
                var oApp = new Microsoft.Office.Interop.PowerPoint.Application();//启动PPT组件
                // The arguments are ReadOnly, Untitled and WithWindow, so the guide opens
                // read-only in a visible window.
                oApp.Presentations.Open(path, MsoTriState.msoTrue, MsoTriState.msoFalse, MsoTriState.msoTrue);
            }

        }

        /// <summary>
        /// 绘制圆角边框
        /// </summary>
        /// <param name="image">图片</param>
        public static Image DrawTransparentRoundCornerImage(Image image)
        {
            // Bitmap(width, height) is 32bpp ARGB, so pixels outside the clip stay transparent.
            Bitmap bitmap = new Bitmap(image.Width, image.Height);

            Graphics g = Graphics.FromImage(bitmap);
            g.FillRectangle(Brushes.Transparent, new Rectangle(0, 0, image.Width, image.Height));
            using (
              var gp = CreateRoundedRectanglePath(new Rectangle(0, 0, image.Width, image.Height), image.Width / 2))
            {
                // SetClip builds the clip region from the path at this call, so disposing gp when
                // the using block ends leaves the clip in place.
                g.SetClip(gp);
            }

            // The source and destination rectangles match, so the image is copied pixel for pixel,
            // and only inside the clip.
            g.DrawImage(image, new Rectangle(0, 0, image.Width, image.Height), new Rectangle(0, 0, image.Width, image.Height), GraphicsUnit.Pixel);
            g.Dispose();

            return bitmap;
        }

        /// <summary>
        /// 创建圆角边框path
        /// </summary>
        /// <param name="rect"></param>
        /// <param name="cornerRadius"></param>
        /// <returns></returns>
        private static System.Drawing.Drawing2D.GraphicsPath CreateRoundedRectanglePath(Rectangle rect, int cornerRadius)
        {
            // The four arcs are added clockwise from the top-left corner, each sweeping 90
            // degrees. GraphicsPath joins each new segment to the end of the previous one with a
            // straight line, and CloseFigure joins the last point back to the first.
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
        /// This adds a centred 100x100 rectangle. On a slide 960 wide and 540 high, left is 430 and
        /// top is 220.
        /// </summary>
        private void addShape_Click(object sender, RibbonControlEventArgs e)
        {


            try
            {
                // With no active window or slide this COM call throws, and the catch logs the
                // message.
                Slide currentSlide = DalraNor.Utils.AddInInfo.app.ActiveWindow.View.Slide;
                float left = DalraNor.Utils.AddInInfo.app.ActivePresentation.PageSetup.SlideWidth / 2 - 50;
                float top = DalraNor.Utils.AddInInfo.app.ActivePresentation.PageSetup.SlideHeight / 2 - 50;

                Shape shape = currentSlide.Shapes.AddShape(Microsoft.Office.Core.MsoAutoShapeType.msoShapeRectangle, left, top, 100, 100);
                var Data = System.Windows.Clipboard.GetDataObject();
                shape.TextFrame2.TextRange.Text = "FiGR shape";
                // Hiding the line and setting its weight to 0 leaves the rectangle with no visible
                // outline.
                if (shape.Line.Visible == MsoTriState.msoTrue)
                {
                    shape.Line.Visible = MsoTriState.msoFalse;
                }

                shape.Line.Weight = 0;  //线的粗细
                // msoTrue replaces the current selection, so only the new shape ends up selected.
                shape.Select(Microsoft.Office.Core.MsoTriState.msoTrue);

            }
            catch (Exception err)
            {
                Log.WriteLog(err.Message);
            }

        }


        /// <summary>
        /// The new slide goes at the end and copies the last slide's layout. Slides is indexed from
        /// 1, so an empty presentation, which has no slides[Count], takes the master's first layout.
        /// </summary>
        private void createdPPT_Click(object sender, RibbonControlEventArgs e)
        {
            // Unlike addShape_Click, this handler has no try block, so a COM error here goes back
            // to the ribbon.
            Slides slides = DalraNor.Utils.AddInInfo.app.ActivePresentation.Slides;
            CustomLayout customLayout = slides.Count > 0 ? slides[slides.Count].CustomLayout : DalraNor.Utils.AddInInfo.app.ActivePresentation.SlideMaster.CustomLayouts[1];
            // Slides is indexed from 1, so Count + 1 appends the slide after the last one.
            slides.AddSlide(slides.Count + 1, customLayout);
        }

        private void checkMenuControl_Click(object sender, RibbonControlEventArgs e)
        {

        }



        private void other_about_Click(object sender, RibbonControlEventArgs e)
        {
            Helper.OpenUrl("https://www.DalraNor.example/");
        }

        private void other_help_Click(object sender, RibbonControlEventArgs e)
        {
            Helper.OpenUrl("https://www.DalraNor.example/ribbons/help");
        }

        private void detail_setting_Click(object sender, RibbonControlEventArgs e)
        {
            // Each settings and user button passes its route string unchanged to openUserForm.
            openUserForm("/plugin/setting");
        }

        private void user_logout_Click(object sender, RibbonControlEventArgs e)
        {
            openUserForm("/plugin/logout");
        }

        private void user_login_Click(object sender, RibbonControlEventArgs e)
        {
            openUserForm("/plugin/login");
        }

        private void user_memberCenter_Click(object sender, RibbonControlEventArgs e)
        {
            this.openUserForm("/plugin/member_center");
        }

        private void user_buyToken_Click(object sender, RibbonControlEventArgs e)
        {
            this.openUserForm("/plugin/buy_token");
        }

        private void user_rewardPanel_Click(object sender, RibbonControlEventArgs e)
        {
            this.openUserForm("/plugin/reward_panel");
        }

        private void user_memberValidity_Click(object sender, RibbonControlEventArgs e)
        {
            this.openUserForm("/plugin/member_validity");
        }

        private void vipBtn_Click(object sender, RibbonControlEventArgs e)
        {
            this.openUserForm("/plugin/pay");
        }

        // 打开模板面板
        private void openTemplateTaskPane(Config.Router type)
        {
            // The enum value is sent as its name; for example, Config.Router.suit becomes the
            // argument "suit".
            this.sendMessage("evaluateScript", "useInsertTemplateStore.instance.showPanel", type.ToString());
        }

        // 打开登录个人中心面板
        public void openUserForm(string path)
        {
            // The message key is "/plugin/open_route" and its args are "open" followed by the
            // route.
            this.sendMessage("/plugin/open_route", "open", path);
        }

        /// <summary>
        /// When the pipe is null, the message is dropped without notice.
        /// </summary>
        public void sendMessage(string key, params string[] args)
        {
            // The pipe is read once into a local, so the null check and the send use the same
            // instance.
            var pipe = IpcApp.namedPipeIpc;
            if (pipe != null)
            {
                // Every message from this class goes out on the eval channel.
                pipe.SendMessage(new Message
                {
                    channel = Message.Channel.eval,
                    key = key,
                    args = args
                });
            }
        }

        private void tem_suitPage_Click(object sender, RibbonControlEventArgs e)
        {
            openTemplateTaskPane(Config.Router.suit);
        }

        private void tem_backCover_Click(object sender, RibbonControlEventArgs e)
        {
            // The button whose label is "页面" opens the page router, not a back-cover router.
            openTemplateTaskPane(Config.Router.page);

        }


        private void tem_picture_Click(object sender, RibbonControlEventArgs e)
        {
            openTemplateTaskPane(Config.Router.photo);
        }

        private void tem_icon_Click(object sender, RibbonControlEventArgs e)
        {
            openTemplateTaskPane(Config.Router.icon);
        }

        private void tem_graphical_Click(object sender, RibbonControlEventArgs e)
        {
            openTemplateTaskPane(Config.Router.shape);
        }

        private void tem_illustration_Click(object sender, RibbonControlEventArgs e)
        {
            openTemplateTaskPane(Config.Router.illustration);
        }

        private void layoutTool_Click(object sender, RibbonControlEventArgs e)
        {
            Tools.Trigger(Globals.ThisAddIn.layoutTaskPane, null);//开关
        }


        //查找最后一个窗体
        public static IntPtr FindWindowExMy(IntPtr hwnd, string lpszWindow, bool bChild)
        {

            IntPtr iResult = IntPtr.Zero;
            // Passing 0 as hWndChildAfter starts at the first child, and a null class matches any
            // class, so only the title decides.
            iResult = FindWindowEx(hwnd, 0, null, lpszWindow);
            //先搜索传入句柄的所有子句柄；找到则返回

            if (iResult != IntPtr.Zero)
                return iResult;

            //没找到则通过EnumChildWindows回调继续搜索传入句柄的所有子句柄的子句柄
            if (bChild == false)
                return iResult;

            // EnumChildWindows visits every descendant and runs synchronously, so the lambda
            // delegate stays alive for the whole call. Each visited window's own direct children
            // are searched by title.
            EnumChildWindows(hwnd, (h, l) =>
            {
                //继续查找该子句柄的子句柄

                IntPtr ip = FindWindowEx(h, 0, null, lpszWindow);
                if (ip == IntPtr.Zero)
                    return true;

                //找到则赋值给外部变量并终止继续搜索

                StringBuilder sb = new StringBuilder(200);
                GetWindowText(hwnd, sb, 200);

                iResult = ip;
                // Returning false stops EnumChildWindows after the first match.
                return false;
            }, 0);
            // IntPtr.Zero comes back when no window with that title was found at any depth.
            return iResult;

        }

        /// <summary>
        /// 在桌面上查找子窗口
        /// </summary>
        /// <param name="hWndParent">父窗口句柄(为0时为父窗口为桌面窗口)</param>
        /// <param name="hWndChildAfter">子窗口开始搜索位置(不包含该窗口) 为0时从第一个开始在hWndParent上下文搜索</param>
        /// <param name="lpszClass">子窗口Class Name 为null时不限定</param>
        /// <param name="lpszWindow">子窗口名称 为null时不限定</param>
        /// <returns>返回搜索到的句柄 没有则返回IntPtr.Zero</returns>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern IntPtr FindWindowEx(
            IntPtr hWndParent, uint hWndChildAfter, string lpszClass, string lpszWindow);

        /// <summary>
        /// 枚举子窗口
        /// </summary>
        /// <param name="hWndParent">要枚举其子窗口的父窗口的句柄。 如果此参数为 NULL，则此函数等效于 EnumWindows。</param>
        /// <param name="lpfn">回调函数句柄</param>
        /// <param name="lParam">应用程序定义的值，将传递给回调函数。</param>
        /// <returns></returns>
        [DllImport("user32.dll", EntryPoint = "EnumChildWindows")]
        public extern static int EnumChildWindows(IntPtr hWndParent, CallBack lpfn, int lParam);
        /// <summary>
        /// The callback returns true to keep enumerating and false to stop.
        /// </summary>
        public delegate bool CallBack(IntPtr hwnd, int lParam);


        /// <summary>
        /// 取得窗口名称文本依据回调函数传入的hWnd
        /// </summary>
        /// <param name="hWnd">窗口句柄</param>
        /// <param name="sb">返回的文字</param>
        /// <param name="length">取得的长度</param>
        /// <returns>成功返回0，失败返回false</returns>
        [DllImport("user32.dll")]
        public extern static int GetWindowText(IntPtr hWnd, StringBuilder sb, int length);

        /// <summary>
        /// This searches top-level windows by class name and title.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        private void analysisTool_Click(object sender, RibbonControlEventArgs e)
        {
            string app_name = DalraNor.Utils.AddInInfo.app.Name;
            Process[] workers = Process.GetProcessesByName("powerpnt");

            foreach (Process work in workers)
            {
            }
        }

        private void chartTool_Click(object sender, RibbonControlEventArgs e)
        {
        }

        private void button1_Click(object sender, RibbonControlEventArgs e)
        {
            Log.WriteLog("测试deau");
        }

        /// <summary>
        /// The log window opens only if today's file, named yyyy_MM_dd.log, exists. A form that
        /// is already open is brought forward rather than recreated.
        /// </summary>
        private void other_log_Click(object sender, RibbonControlEventArgs e)
        {
            // The log folder comes from the cache settings, and the file name uses the local date
            // with zero-padded month and day.
            string path = Cache.CacheId.Log.path;
            var logFileName = DateTime.Now.ToString("yyyy_MM_dd") + @".log";

            if (!File.Exists(Path.Combine(path, logFileName)))
            {
                System.Windows.MessageBox.Show(@"暂无日志");
            }
            else
            {
                // Closing a form disposes it while the field still points to it, so IsDisposed is
                // checked as well as null.
                if (logForm == null || logForm.IsDisposed == true)
                {
                    logForm = new logForm();
                    NativeWindow window = NativeWindow.FromHandle(Process.GetCurrentProcess().MainWindowHandle);

                    // Show opens the form modeless, so the ribbon stays usable while the log is
                    // open.
                    logForm.Show();
                }
                else
                {
                    logForm.Activate();
                }
            }
        }

        private void other_update_Click(object sender, RibbonControlEventArgs e)
        {
            try
            {
                // The updater is looked for in the resource folder one level above the base
                // directory, and a missing file does nothing.
                var path = AppDomain.CurrentDomain.BaseDirectory + @"..\resource\wrapper.exe";
                if (File.Exists(path))
                {
                    // Process.Start returns as soon as the updater is launched; it does not wait
                    // for it to finish.
                    Process.Start(path);
                }
            }
            catch (Exception err)
            {
                Log.WriteLog(err.Message);
            }
        }

        /// <summary>
        /// One Process object is kept and reused. When the toolbox has exited, Start relaunches it
        /// with the same StartInfo; while it runs, its window is brought forward.
        /// </summary>
        private void toolbox_Click(object sender, RibbonControlEventArgs e)
        {

            if (toolBoxProcess == null)
            {
                string appName = "toolbox.exe";
                string fp = Env.getModulePath("fp", appName);
                // When the file is missing, toolBoxProcess stays null, so the next click looks for
                // the path again.
                if (File.Exists(fp))
                {
                    toolBoxProcess = new Process();
                    toolBoxProcess.StartInfo.FileName = fp;
                    toolBoxProcess.Start();
                }

            } else {
                if (toolBoxProcess.HasExited)
                {
                    toolBoxProcess.Start();
                }
                else
                {
                    // MainWindowHandle is zero while the process has no main window yet, and in
                    // that case SetForegroundWindow does nothing.
                    SetForegroundWindow(toolBoxProcess.MainWindowHandle);
                }
            }
        }

        /// <summary>
        /// The form is created once and then only activated, until it is closed.
        /// </summary>
        private void layout_jigsawPuzzle_Click(object sender, RibbonControlEventArgs e)
        {
            // pictureJigsaw is dynamic, so the Closed subscription and the Show and Activate calls
            // bind at run time.
            if (pictureJigsaw == null)
            {
                pictureJigsaw = new PictureJigsawForm();
                // Resetting the field on close makes the next click build a new form rather than
                // activate a closed one.
                pictureJigsaw.Closed += new EventHandler((s, a) => pictureJigsaw = null);
                pictureJigsaw.Show();
            } else
            {
                pictureJigsaw.Activate();
            }
        }
        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// Only the first selected shape is used, because ShapeRange is indexed from 1. When it is
        /// not a picture or linked picture, or nothing is selected, the user is asked to choose an
        /// image.
        /// </summary>
        private void koutu_Click(object sender, RibbonControlEventArgs e)
        {
            // The same prompt serves as getSelectShapeRange's callback for an empty selection and
            // as the switch's default branch.
            Action callBack = () => System.Windows.MessageBox.Show("请选择抠图资源 ！");

            ShapesTraverse.getSelectShapeRange((shapeRange, hasChild) =>
            {
                Shape shape = shapeRange[1];

                switch(shape.Type)
                {
                    case MsoShapeType.msoPicture:
                    case MsoShapeType.msoLinkedPicture:
                    //判断条件是否为图片，图片类型选择的时候显示抠图菜单

                  //保存抠图图片到本地地址
                   IpcEvent.koutuShape = shape;
                   // The export always goes to the same cache path, so each run overwrites the
                   // previous file.
                   string path = Cache.CachePath.koutuPng;

                  // The picture is exported as PNG to the cache path. The shape is kept in
                  // IpcEvent so the processed result can be tied back to it.
                  shape.Export(path, PpShapeFormat.ppShapeFormatPNG, 0, 0, PpExportMode.ppRelativeToSlide);

                    //调用缩放方法使抠图前后尺寸不变
                    // Read and written through streams: Mono's GDI+ opens a path by itself, without its Windows path mapping.
                    var oldImage= Image.FromStream(new MemoryStream(File.ReadAllBytes(path)));
                    // The export is resized to the shape's size in points, truncated to integers,
                    // so the image keeps its size after background removal.
                    Image newImage = Tools.ResizeImage(oldImage, (int)shape.Width, (int)shape.Height);
                    // The image was decoded from an in-memory copy of the file's bytes, so the
                    // file is not locked and File.Create can overwrite it.
                    oldImage.Dispose();
                    // File.Create truncates the existing export before the resized PNG is written.
                    using (var fs = File.Create(path)) newImage.Save(fs, System.Drawing.Imaging.ImageFormat.Png);
                    newImage.Dispose();

                    // Unlike openUserForm, the route here is sent with literal single quotes, and
                    // the PNG path is the last argument.
                    this.sendMessage("/plugin/open_route", @"'/plugin/koutu'", path);


                        break;
                    default:
                    // Any other shape type, such as a text box or a group, shows the prompt.
                    callBack();

                        break;
                }
            }, callBack);
        }

        #region 组件设计器生成的代码

        /// <summary>
        /// This container owns notifyIcon1, which is created with it in InitializeComponent, so
        /// disposing components also disposes the icon.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// The tab's groups are added in this order: group2, group1, group4, group8, group6,
        /// group5, devGroup. group8 and devGroup start hidden.
        /// </summary>
        internal RibbonTab tab1;
        internal RibbonGroup group2;
        internal RibbonGroup group1;
        internal RibbonGroup group8;
        internal RibbonGroup group5;
        internal RibbonGroup devGroup;
        internal RibbonGroup group4;
        internal RibbonGroup group6;
        /// <summary>
        /// Its balloon title, text and default icon are set in InitializeComponent, and
        /// NotifyIconCheckUpdate replaces the icon at run time.
        /// </summary>
        internal System.Windows.Forms.NotifyIcon notifyIcon1;
        internal RibbonBox box1;
        internal RibbonMenu menu1;
        internal RibbonButton user_memberCenter;
        internal RibbonButton user_memberValidity;
        internal RibbonButton user_buyToken;
        internal RibbonButton user_rewardPanel;
        internal RibbonButton user_logout;
        internal RibbonButton user_login;
        internal RibbonButton tem_suitPage;
        internal RibbonButton tem_backCover;
        internal RibbonButton tem_picture;
        internal RibbonButton tem_icon;
        internal RibbonButton tem_illustration;
        internal RibbonButton tem_graphical;
        internal RibbonButton analysisTool;
        internal RibbonButton chartTool;
        internal RibbonButton layoutTool;
        internal RibbonButton koutu;
        internal RibbonButton layout_jigsawPuzzle;
        internal RibbonButton other_help;
        internal RibbonButton other_update;
        internal RibbonButton other_log;
        internal RibbonButton toolbox;
        internal RibbonButton vipBtn;
        internal RibbonButton other_about;
        /// <summary>
        /// Holds devBtn, stageBtn and prodBtn, and sits in devGroup, which starts hidden.
        /// </summary>
        internal RibbonMenu envMenu;
        internal RibbonButton devBtn;
        internal RibbonButton stageBtn;
        internal RibbonButton prodBtn;
        internal RibbonButton addShape;
        internal RibbonButton createdPPT;
        internal RibbonButton button2;
        internal RibbonButton button1;
        internal RibbonButton button3;

        /// <summary>
        /// The ribbon factory from Globals must exist before base construction, since
        /// InitializeComponent creates every control through this.Factory.
        /// </summary>
        public Menu()
            : base(Globals.Factory.GetRibbonFactory())
        {
            InitializeComponent();
        }

        /// <summary>
        /// The tray icon is also disposed here, so it is released even when Close does not run.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The components check runs only for disposing calls, so a finalizer-path call touches
            // no managed objects.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing)
            {
                // NotifyIconDispose checks for null, so it does no harm when menu_Close has
                // already disposed the icon.
                NotifyIconDispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds every control, suspends layout while properties are set, wires the Load and Close
        /// handlers, and then resumes layout. The tab is placed after the Home tab. Its label
        /// "DalraNor PPT" is later rewritten by initTabLabel, and menu1 and layout_jigsawPuzzle
        /// start hidden.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Menu));
            this.tab1 = this.Factory.CreateRibbonTab();
            this.group2 = this.Factory.CreateRibbonGroup();
            this.menu1 = this.Factory.CreateRibbonMenu();
            this.user_memberCenter = this.Factory.CreateRibbonButton();
            this.user_memberValidity = this.Factory.CreateRibbonButton();
            this.user_buyToken = this.Factory.CreateRibbonButton();
            this.user_rewardPanel = this.Factory.CreateRibbonButton();
            this.user_logout = this.Factory.CreateRibbonButton();
            this.user_login = this.Factory.CreateRibbonButton();
            this.box1 = this.Factory.CreateRibbonBox();
            this.group1 = this.Factory.CreateRibbonGroup();
            this.tem_suitPage = this.Factory.CreateRibbonButton();
            this.tem_backCover = this.Factory.CreateRibbonButton();
            this.group4 = this.Factory.CreateRibbonGroup();
            this.tem_picture = this.Factory.CreateRibbonButton();
            this.tem_icon = this.Factory.CreateRibbonButton();
            this.tem_illustration = this.Factory.CreateRibbonButton();
            this.tem_graphical = this.Factory.CreateRibbonButton();
            this.group8 = this.Factory.CreateRibbonGroup();
            this.analysisTool = this.Factory.CreateRibbonButton();
            this.chartTool = this.Factory.CreateRibbonButton();
            this.group6 = this.Factory.CreateRibbonGroup();
            this.layoutTool = this.Factory.CreateRibbonButton();
            this.koutu = this.Factory.CreateRibbonButton();
            this.layout_jigsawPuzzle = this.Factory.CreateRibbonButton();
            this.group5 = this.Factory.CreateRibbonGroup();
            this.other_help = this.Factory.CreateRibbonButton();
            this.other_update = this.Factory.CreateRibbonButton();
            this.other_log = this.Factory.CreateRibbonButton();
            this.toolbox = this.Factory.CreateRibbonButton();
            this.vipBtn = this.Factory.CreateRibbonButton();
            this.other_about = this.Factory.CreateRibbonButton();
            this.devGroup = this.Factory.CreateRibbonGroup();
            this.envMenu = this.Factory.CreateRibbonMenu();
            this.devBtn = this.Factory.CreateRibbonButton();
            this.stageBtn = this.Factory.CreateRibbonButton();
            this.prodBtn = this.Factory.CreateRibbonButton();
            this.addShape = this.Factory.CreateRibbonButton();
            this.createdPPT = this.Factory.CreateRibbonButton();
            this.button2 = this.Factory.CreateRibbonButton();
            this.button1 = this.Factory.CreateRibbonButton();
            this.button3 = this.Factory.CreateRibbonButton();
            this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
            this.tab1.SuspendLayout();
            this.group2.SuspendLayout();
            this.group1.SuspendLayout();
            this.group4.SuspendLayout();
            this.group8.SuspendLayout();
            this.group6.SuspendLayout();
            this.group5.SuspendLayout();
            this.devGroup.SuspendLayout();
            this.SuspendLayout();
            // 
            // tab1
            // 
            this.tab1.Groups.Add(this.group2);
            this.tab1.Groups.Add(this.group1);
            this.tab1.Groups.Add(this.group4);
            this.tab1.Groups.Add(this.group8);
            this.tab1.Groups.Add(this.group6);
            this.tab1.Groups.Add(this.group5);
            this.tab1.Groups.Add(this.devGroup);
            this.tab1.Label = "DalraNor PPT";
            this.tab1.Name = "tab1";
            this.tab1.Position = this.Factory.RibbonPosition.AfterOfficeId("TabHome");
            // 
            // group2
            // 
            this.group2.Items.Add(this.menu1);
            this.group2.Items.Add(this.user_login);
            this.group2.Items.Add(this.box1);
            this.group2.Label = "用户";
            this.group2.Name = "group2";
            // 
            // menu1
            // 
            this.menu1.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.menu1.Image = global::DalraNor.Properties.Resources.avatar;
            this.menu1.Items.Add(this.user_memberCenter);
            this.menu1.Items.Add(this.user_memberValidity);
            this.menu1.Items.Add(this.user_buyToken);
            this.menu1.Items.Add(this.user_rewardPanel);
            this.menu1.Items.Add(this.user_logout);
            this.menu1.Label = "用户";
            this.menu1.Name = "menu1";
            this.menu1.ShowImage = true;
            this.menu1.Visible = false;
            // 
            // user_memberCenter
            // 
            this.user_memberCenter.Label = "会员中心";
            this.user_memberCenter.Name = "user_memberCenter";
            this.user_memberCenter.ShowImage = true;
            this.user_memberCenter.Click += new RibbonControlEventHandler(this.user_memberCenter_Click);
            // 
            // user_memberValidity
            // 
            this.user_memberValidity.Label = "会员有效期";
            this.user_memberValidity.Name = "user_memberValidity";
            this.user_memberValidity.ShowImage = true;
            this.user_memberValidity.Click += new RibbonControlEventHandler(this.user_memberValidity_Click);
            // 
            // user_buyToken
            // 
            this.user_buyToken.Label = "购买点数";
            this.user_buyToken.Name = "user_buyToken";
            this.user_buyToken.ShowImage = true;
            this.user_buyToken.Click += new RibbonControlEventHandler(this.user_buyToken_Click);
            // 
            // user_rewardPanel
            // 
            this.user_rewardPanel.Label = "奖励中心";
            this.user_rewardPanel.Name = "user_rewardPanel";
            this.user_rewardPanel.ShowImage = true;
            this.user_rewardPanel.Click += new RibbonControlEventHandler(this.user_rewardPanel_Click);
            // 
            // user_logout
            // 
            this.user_logout.Label = "退出登录";
            this.user_logout.Name = "user_logout";
            this.user_logout.ShowImage = true;
            this.user_logout.Click += new RibbonControlEventHandler(this.user_logout_Click);
            // 
            // user_login
            // 
            this.user_login.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.user_login.Image = global::DalraNor.Properties.Resources.avatar;
            this.user_login.Label = "登录";
            this.user_login.Name = "user_login";
            this.user_login.ShowImage = true;
            this.user_login.Click += new RibbonControlEventHandler(this.user_login_Click);
            // 
            // box1
            // 
            this.box1.Name = "box1";
            // 
            // group1
            // 
            this.group1.Items.Add(this.tem_suitPage);
            this.group1.Items.Add(this.tem_backCover);
            this.group1.Label = "模板";
            this.group1.Name = "group1";
            // 
            // tem_suitPage
            // 
            this.tem_suitPage.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.tem_suitPage.Image = ((System.Drawing.Image)(resources.GetObject("tem_suitPage.Image")));
            this.tem_suitPage.Label = "套装";
            this.tem_suitPage.Name = "tem_suitPage";
            this.tem_suitPage.ShowImage = true;
            this.tem_suitPage.Click += new RibbonControlEventHandler(this.tem_suitPage_Click);
            // 
            // tem_backCover
            // 
            this.tem_backCover.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.tem_backCover.Image = ((System.Drawing.Image)(resources.GetObject("tem_backCover.Image")));
            this.tem_backCover.Label = "页面";
            this.tem_backCover.Name = "tem_backCover";
            this.tem_backCover.ShowImage = true;
            this.tem_backCover.Click += new RibbonControlEventHandler(this.tem_backCover_Click);
            // 
            // group4
            // 
            this.group4.Items.Add(this.tem_picture);
            this.group4.Items.Add(this.tem_icon);
            this.group4.Items.Add(this.tem_illustration);
            this.group4.Items.Add(this.tem_graphical);
            this.group4.Label = "素材";
            this.group4.Name = "group4";
            // 
            // tem_picture
            // 
            this.tem_picture.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.tem_picture.Image = ((System.Drawing.Image)(resources.GetObject("tem_picture.Image")));
            this.tem_picture.Label = "图片";
            this.tem_picture.Name = "tem_picture";
            this.tem_picture.ShowImage = true;
            this.tem_picture.Click += new RibbonControlEventHandler(this.tem_picture_Click);
            // 
            // tem_icon
            // 
            this.tem_icon.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.tem_icon.Image = ((System.Drawing.Image)(resources.GetObject("tem_icon.Image")));
            this.tem_icon.Label = "图标";
            this.tem_icon.Name = "tem_icon";
            this.tem_icon.ShowImage = true;
            this.tem_icon.Click += new RibbonControlEventHandler(this.tem_icon_Click);
            // 
            // tem_illustration
            // 
            this.tem_illustration.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.tem_illustration.Image = ((System.Drawing.Image)(resources.GetObject("tem_illustration.Image")));
            this.tem_illustration.Label = "插画";
            this.tem_illustration.Name = "tem_illustration";
            this.tem_illustration.ShowImage = true;
            this.tem_illustration.Click += new RibbonControlEventHandler(this.tem_illustration_Click);
            // 
            // tem_graphical
            // 
            this.tem_graphical.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.tem_graphical.Image = ((System.Drawing.Image)(resources.GetObject("tem_graphical.Image")));
            this.tem_graphical.Label = "图形";
            this.tem_graphical.Name = "tem_graphical";
            this.tem_graphical.ShowImage = true;
            this.tem_graphical.Click += new RibbonControlEventHandler(this.tem_graphical_Click);
            // 
            // group8
            // 
            this.group8.Items.Add(this.analysisTool);
            this.group8.Items.Add(this.chartTool);
            this.group8.Label = "工具";
            this.group8.Name = "group8";
            this.group8.Visible = false;
            // 
            // analysisTool
            // 
            this.analysisTool.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.analysisTool.Image = ((System.Drawing.Image)(resources.GetObject("analysisTool.Image")));
            this.analysisTool.Label = "分析";
            this.analysisTool.Name = "analysisTool";
            this.analysisTool.ShowImage = true;
            this.analysisTool.SuperTip = "分析当前演示文稿";
            this.analysisTool.Click += new RibbonControlEventHandler(this.analysisTool_Click);
            // 
            // chartTool
            // 
            this.chartTool.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.chartTool.Image = ((System.Drawing.Image)(resources.GetObject("chartTool.Image")));
            this.chartTool.Label = "图表";
            this.chartTool.Name = "chartTool";
            this.chartTool.ShowImage = true;
            this.chartTool.SuperTip = "插入图表";
            this.chartTool.Click += new RibbonControlEventHandler(this.chartTool_Click);
            // 
            // group6
            // 
            this.group6.Items.Add(this.layoutTool);
            this.group6.Items.Add(this.koutu);
            this.group6.Items.Add(this.layout_jigsawPuzzle);
            this.group6.Label = "工具";
            this.group6.Name = "group6";
            // 
            // layoutTool
            // 
            this.layoutTool.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.layoutTool.Image = ((System.Drawing.Image)(resources.GetObject("layoutTool.Image")));
            this.layoutTool.Label = "排版";
            this.layoutTool.Name = "layoutTool";
            this.layoutTool.ShowImage = true;
            this.layoutTool.SuperTip = "打开排版面板";
            this.layoutTool.Click += new RibbonControlEventHandler(this.layoutTool_Click);
            // 
            // koutu
            // 
            this.koutu.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.koutu.Image = global::DalraNor.Properties.Resources.koutu;
            this.koutu.Label = "抠图";
            this.koutu.Name = "koutu";
            this.koutu.ShowImage = true;
            this.koutu.SuperTip = "抠图";
            this.koutu.Click += new RibbonControlEventHandler(this.koutu_Click);
            // 
            // layout_jigsawPuzzle
            // 
            this.layout_jigsawPuzzle.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.layout_jigsawPuzzle.Image = ((System.Drawing.Image)(resources.GetObject("layout_jigsawPuzzle.Image")));
            this.layout_jigsawPuzzle.Label = "拼图";
            this.layout_jigsawPuzzle.Name = "layout_jigsawPuzzle";
            this.layout_jigsawPuzzle.ShowImage = true;
            this.layout_jigsawPuzzle.Visible = false;
            this.layout_jigsawPuzzle.Click += new RibbonControlEventHandler(this.layout_jigsawPuzzle_Click);
            // 
            // group5
            // 
            this.group5.Items.Add(this.other_help);
            this.group5.Items.Add(this.other_update);
            this.group5.Items.Add(this.other_log);
            this.group5.Items.Add(this.toolbox);
            this.group5.Items.Add(this.vipBtn);
            this.group5.Items.Add(this.other_about);
            this.group5.Label = "其他";
            this.group5.Name = "group5";
            // 
            // other_help
            // 
            this.other_help.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.other_help.Image = ((System.Drawing.Image)(resources.GetObject("other_help.Image")));
            this.other_help.Label = "帮助";
            this.other_help.Name = "other_help";
            this.other_help.ShowImage = true;
            this.other_help.Click += new RibbonControlEventHandler(this.other_help_Click);
            // 
            // other_update
            // 
            this.other_update.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.other_update.Image = ((System.Drawing.Image)(resources.GetObject("other_update.Image")));
            this.other_update.Label = "更新";
            this.other_update.Name = "other_update";
            this.other_update.ShowImage = true;
            this.other_update.Click += new RibbonControlEventHandler(this.other_update_Click);
            // 
            // other_log
            // 
            this.other_log.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.other_log.Image = ((System.Drawing.Image)(resources.GetObject("other_log.Image")));
            this.other_log.Label = "日志";
            this.other_log.Name = "other_log";
            this.other_log.ShowImage = true;
            this.other_log.Click += new RibbonControlEventHandler(this.other_log_Click);
            // 
            // toolbox
            // 
            this.toolbox.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.toolbox.Image = ((System.Drawing.Image)(resources.GetObject("toolbox.Image")));
            this.toolbox.Label = "工具箱";
            this.toolbox.Name = "toolbox";
            this.toolbox.ShowImage = true;
            this.toolbox.Click += new RibbonControlEventHandler(this.toolbox_Click);
            // 
            // vipBtn
            // 
            this.vipBtn.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.vipBtn.Image = ((System.Drawing.Image)(resources.GetObject("vipBtn.Image")));
            this.vipBtn.Label = "开通会员";
            this.vipBtn.Name = "vipBtn";
            this.vipBtn.ShowImage = true;
            this.vipBtn.Click += new RibbonControlEventHandler(this.vipBtn_Click);
            // 
            // other_about
            // 
            this.other_about.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.other_about.Image = ((System.Drawing.Image)(resources.GetObject("other_about.Image")));
            this.other_about.Label = "关于";
            this.other_about.Name = "other_about";
            this.other_about.ShowImage = true;
            this.other_about.Click += new RibbonControlEventHandler(this.other_about_Click);
            // 
            // devGroup
            // 
            this.devGroup.Items.Add(this.envMenu);
            this.devGroup.Items.Add(this.addShape);
            this.devGroup.Items.Add(this.createdPPT);
            this.devGroup.Items.Add(this.button2);
            this.devGroup.Items.Add(this.button1);
            this.devGroup.Items.Add(this.button3);
            this.devGroup.Label = "开发";
            this.devGroup.Name = "devGroup";
            this.devGroup.Visible = false;
            // 
            // envMenu
            // 
            this.envMenu.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.envMenu.Image = ((System.Drawing.Image)(resources.GetObject("envMenu.Image")));
            this.envMenu.Items.Add(this.devBtn);
            this.envMenu.Items.Add(this.stageBtn);
            this.envMenu.Items.Add(this.prodBtn);
            this.envMenu.Label = "环境";
            this.envMenu.Name = "envMenu";
            this.envMenu.ShowImage = true;
            // 
            // devBtn
            // 
            this.devBtn.Label = "开发";
            this.devBtn.Name = "devBtn";
            this.devBtn.ShowImage = true;
            // 
            // stageBtn
            // 
            this.stageBtn.Label = "测试";
            this.stageBtn.Name = "stageBtn";
            this.stageBtn.ShowImage = true;
            // 
            // prodBtn
            // 
            this.prodBtn.Label = "生产";
            this.prodBtn.Name = "prodBtn";
            this.prodBtn.ShowImage = true;
            // 
            // addShape
            // 
            this.addShape.Label = "添加形状";
            this.addShape.Name = "addShape";
            this.addShape.Click += new RibbonControlEventHandler(this.addShape_Click);
            // 
            // createdPPT
            // 
            this.createdPPT.Label = "新建页面";
            this.createdPPT.Name = "createdPPT";
            this.createdPPT.Click += new RibbonControlEventHandler(this.createdPPT_Click);
            // 
            // button2
            // 
            this.button2.Label = "检查菜单";
            this.button2.Name = "button2";
            this.button2.Click += new RibbonControlEventHandler(this.checkMenuControl_Click);
            // 
            // button1
            // 
            this.button1.Label = "测试日志";
            this.button1.Name = "button1";
            this.button1.Click += new RibbonControlEventHandler(this.button1_Click);
            // 
            // button3
            // 
            this.button3.Label = "测试";
            this.button3.Name = "button3";
            // 
            // notifyIcon1
            // 
            this.notifyIcon1.BalloonTipIcon = System.Windows.Forms.ToolTipIcon.Info;
            this.notifyIcon1.BalloonTipText = "有新版本可以更新";
            this.notifyIcon1.BalloonTipTitle = "DalraNor 更新提示";
            this.notifyIcon1.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon1.Icon")));
            this.notifyIcon1.Text = "DalraNor";
            // 
            // Menu
            // 
            this.Name = "Menu";
            this.RibbonType = "Microsoft.PowerPoint.Presentation";
            this.Tabs.Add(this.tab1);
            this.Close += new System.EventHandler(this.menu_Close);
            this.Load += new RibbonUIEventHandler(this.Ribbon1_Load);
            this.tab1.ResumeLayout(false);
            this.tab1.PerformLayout();
            this.group2.ResumeLayout(false);
            this.group2.PerformLayout();
            this.group1.ResumeLayout(false);
            this.group1.PerformLayout();
            this.group4.ResumeLayout(false);
            this.group4.PerformLayout();
            this.group8.ResumeLayout(false);
            this.group8.PerformLayout();
            this.group6.ResumeLayout(false);
            this.group6.PerformLayout();
            this.group5.ResumeLayout(false);
            this.group5.PerformLayout();
            this.devGroup.ResumeLayout(false);
            this.devGroup.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
