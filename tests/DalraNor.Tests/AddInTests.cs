using System;
using System.Linq;
using System.Xml.Linq;
using DalraNor.Common;
using Microsoft.Office.Core;
using Microsoft.Office.Tools;
using Microsoft.Office.Tools.Ribbon;
using Xunit;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;

namespace DalraNor.Tests
{
    public class AddInTests
    {
        /// <summary>
        /// Globals takes one add-in per process, so it is loaded once, by the host example's loader,
        /// into a PowerPoint with one presentation whose window is then activated. That PowerPoint
        /// is ended afterwards, which drops the add-in's event handlers for the tests that follow.
        /// </summary>
        internal static readonly Lazy<(RibbonManager ribbon, string activation)> Started = new Lazy<(RibbonManager, string)>(() =>
        {
            var app = new PowerPoint.Application();
            var pres = app.Presentations.Add();
            var ribbon = PowerPointHost.Program.LoadAddIn(app, out _);
            // Loading the add-in raised ribbon Load, which started the companion; it must be gone
            // before the tests open the companion's pipe themselves.
            EndCompanion();
            // PowerPoint writes an event handler's error to the console, so output is captured
            // only around the activation. The finally block puts the console back even if Activate
            // throws.
            var console = Console.Out;
            var reported = new System.IO.StringWriter();
            Console.SetOut(reported);
            try { pres.Windows[1].Activate(); }
            finally { Console.SetOut(console); }
            app.Quit();
            return (ribbon, reported.ToString());
        });

        /// <summary>Ends the companion a ribbon Load launched: the tests serve its pipe themselves.</summary>
        static void EndCompanion()
        {
            var companion = Ipc.IpcApp.electronProcess;
            if (companion != null && !companion.HasExited) companion.Kill();
        }

        /// <summary>
        /// The presentation ribbon has one tab; First throws if none is produced.
        /// </summary>
        static XElement Tab(IRibbonExtensibility ribbon) =>
            XElement.Parse(ribbon.GetCustomUI("Microsoft.PowerPoint.Presentation")).Descendants().First(e => e.Name.LocalName == "tab");

        /// <summary>
        /// Gives null when the control has no label attribute, and throws when no element has that
        /// id.
        /// </summary>
        static string Label(XElement tab, string id) =>
            (string)tab.Descendants().First(e => (string)e.Attribute("id") == id).Attribute("label");

        [Fact]
        public void StartedAsTheHostDoes_ActivationBuildsPanesAndCreatedPPTAddsSlide()
        {
            // Activating a window runs AddTaskPanes; its Design pane is WPF, which Mono lacks, and
            // PowerPoint reports the handler's error.
            Assert.Contains("TypeLoadException", Started.Value.activation);
            Assert.Contains("DesignTaskPane", Started.Value.activation);

            var app = new PowerPoint.Application();
            try
            {
                var pres = app.Presentations.Add();
                pres.Slides.AddSlide(1, pres.SlideMaster.CustomLayouts[2]);
                Started.Value.ribbon.OnAction("createdPPT");
                Assert.Equal(2, pres.Slides.Count);
                Assert.Equal("Title and Content", pres.Slides[2].CustomLayout.Name);
            }
            finally { app.Quit(); }
        }

        [Fact]
        public void Load_PadsGroupButtonLabelsOnce_NotMenusOrTheirItems()
        {
            var tab = Tab(Started.Value.ribbon);
            Assert.Equal("套装  ", Label(tab, "tem_suitPage"));
            Assert.Equal("用户", Label(tab, "menu1"));
            Assert.Equal("退出登录", Label(tab, "user_logout"));
        }

        [Theory]
        [InlineData("fr-fr", false, "DalraNor")]
        [InlineData("zh-cn", false, "DalraNor PPT")]
        [InlineData("zh-cn", true, "DalraNor PPT-Beta")]
        public void Load_TabLabelByUiLanguage_BetaInDebug(string language, bool debug, string label)
        {
            // A Menu can only be built once Globals holds the loaded add-in.
            _ = Started.Value;
            // These are process-wide statics read during Load, so they are saved and always
            // restored for the tests that follow.
            var (language0, debug0) = (SystemInfo.osLanguage, Env.isDebug);
            (SystemInfo.osLanguage, Env.isDebug) = (language, debug);
            try
            {
                // A fresh Menu through a new factory, so only this ribbon's Load runs.
                var ribbon = new Factory().GetRibbonFactory().CreateRibbonManager(new IRibbonExtension[] { new Menu() });
                ((RibbonManager)ribbon).OnLoad();
                // Every Load starts a companion again.
                EndCompanion();
                Assert.Equal(label, (string)Tab(ribbon).Attribute("label"));
            }
            finally { (SystemInfo.osLanguage, Env.isDebug) = (language0, debug0); }
        }

        [Theory]
        [InlineData("2.0.4", "有新版本可以更新")]
        [InlineData("2.0.3", "DalraNor")]
        public void Load_ShowsTheUpdateBalloonOnlyForANewerVersion(string remote, string trayText)
        {
            _ = Started.Value;
            var local = ParseIni.localUpdater;
            var data0 = local.data;
            // The local updater now points at the test HTTP server, which serves the remote
            // update.ini written below.
            local.data = new IniParser.Parser.IniDataParser().Parse("[m]\nversion=2.0.3\npath=" + IpcTests.Http.Value + "update.ini\n");
            IpcTests.Files["update.ini"] = System.Text.Encoding.ASCII.GetBytes("[Updater]\nversion=" + remote + "\n");
            try
            {
                var menu = new Menu();
                ((RibbonManager)new Factory().GetRibbonFactory().CreateRibbonManager(new IRibbonExtension[] { menu })).OnLoad();
                EndCompanion();
                Assert.Equal(trayText, menu.notifyIcon1.Text);
                // The tray icon stays up under its balloon.
                Assert.Equal(remote == "2.0.4", menu.notifyIcon1.Visible);
            }
            finally { local.data = data0; }
        }

        /// <summary>
        /// Parts compare as numbers: 10 &gt; 9, but 2 &lt; 10. "1.3" equals "1.3.0", so it is not
        /// greater. An extra part makes "1.2.1" newer than "1.2".
        /// </summary>
        [Theory]
        [InlineData("1.2.10", "1.2.9", true)]
        [InlineData("1.2", "1.10", false)]
        [InlineData("1.3", "1.3.0", false)]
        [InlineData("1.2.1", "1.2", true)]
        public void IsGtVersion_ComparesNumericPartsFromTheLeft(string newVersion, string oldVersion, bool greater)
        {
            _ = Started.Value;
            Assert.Equal(greater, new Menu().IsGtVersion(newVersion, oldVersion));
        }

        [Fact]
        public void IsGtVersion_NonNumericPartThrows()
        {
            _ = Started.Value;
            // "x" is parsed as a number and throws.
            Assert.Throws<FormatException>(() => new Menu().IsGtVersion("1.x", "1.0"));
        }
    }
}
