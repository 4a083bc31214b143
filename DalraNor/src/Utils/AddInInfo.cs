/*
 * Holds the PowerPoint application object and a WPS-host flag, both set once by the static
 * constructor before any member runs. getCOMAddin searches the host's COM add-ins, and
 * insertPageHack combines it with the WPS flag to decide whether to open an extra blank
 * presentation.
 */
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using System.Diagnostics;
using System.Linq;

namespace DalraNor.Utils
{
    public class AddInInfo
    {
        public static Application app;
        public static bool isWps = false;
        static AddInInfo()
        {
            app = Globals.ThisAddIn.Application;

            // Lowercasing first makes "WPS" and "wps" in the process name both count as the WPS
            // host.
            var name = Process.GetCurrentProcess().ProcessName.ToLower();
            if (name.Contains("wps"))
            {
                isWps = true;
            }
        }
        /// <summary>
        /// 获取当前幻灯片
        /// </summary>
        /// <returns></returns>
        public static Slide getSlide()
        {
            return app.ActiveWindow.View.Slide;
        }

        /// <summary>
        /// 获取COMAddIn
        /// </summary>
        /// <param name="progId"></param>
        /// <returns></returns>
        public static COMAddIn getCOMAddin(string progId)
        {
            COMAddIn comAddIn = null;
            // Linear scan that keeps the first add-in whose ProgId matches exactly; the result
            // stays null when none does.
            foreach (COMAddIn addIn in app.COMAddIns)
            {
                if (progId == addIn.ProgId)
                {
                    comAddIn = addIn;
                    break;
                }
            }
            return comAddIn;
        }

        /// <summary>
        /// 因为空的ppt插入页面会不显示图片视频问题，所以添加一个空白ppt解决，
        /// 虽然解决不了播放后放大按钮的问题，但尽量解决一样问题
        /// </summary>
        /// <param name="blankPre"></param>
        public static void insertPageHack(out Presentation blankPre)
        {
            var comAddIn = getCOMAddin(Consts.MongoExeProgId);
            blankPre = null;
            // A blank presentation is added only while exactly one is open: on WPS always,
            // otherwise only if that add-in exists and is connected. In every other case blankPre
            // is null.
            if (isWps)
            {
                if (app.Presentations.Count == 1)
                {
                    blankPre = app.Presentations.Add(MsoTriState.msoTrue);
                }
            }
            else
            {
                if (comAddIn != null && comAddIn.Connect)
                {
                    if (app.Presentations.Count == 1)
                    {
                        blankPre = app.Presentations.Add(MsoTriState.msoTrue);
                    }
                }
            }
        }
    }
}
