// Does PowerPoint's and the VSTO loader's part for the add-in, and no more: opens the deck given
// as argument (or a new blank one) in the PowerPoint stand-in, loads ThisAddIn as the VSTO loader
// does, loads its ribbon, activates the window, then reads commands from standard input.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Microsoft.Office.Core;
using Microsoft.Office.Tools;
using Microsoft.Office.Tools.Ribbon;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;

namespace PowerPointHost
{
    public static class Program
    {
        /// <summary>The loader's service provider: hands the add-in its host item, the Application.</summary>
        private sealed class HostServices : IServiceProvider, IHostItemProvider
        {
            private readonly PowerPoint.Application app;
            public HostServices(PowerPoint.Application app) { this.app = app; }
            public object GetService(Type serviceType) => serviceType == typeof(IHostItemProvider) ? this : null;
            public object GetHostObject(Type primaryType, string primaryCookie) => primaryType == typeof(PowerPoint.Application) ? app : null;
        }

        /// <summary>Loads the add-in into app as VSTO does and returns its ribbon after Load.</summary>
        public static RibbonManager LoadAddIn(PowerPoint.Application app, out EntryPoint addIn)
        {
            addIn = new DalraNor.ThisAddIn(new Factory(), new HostServices(app));
            addIn.Initialize();
            addIn.InitializeDataBindings();
            addIn.FinishInitialization();
            var ribbon = (RibbonManager)((IAddInExtension)addIn).RequestService(typeof(IRibbonExtensibility).GUID);
            ribbon.OnLoad();
            return ribbon;
        }

        [STAThread]
        public static void Main(string[] args)
        {
            var app = new PowerPoint.Application();
            var pres = args.Length > 0 ? app.Presentations.Open(Path.GetFullPath(args[0])) : app.Presentations.Add();
            if (pres.Slides.Count == 0) pres.Slides.AddSlide(1, pres.SlideMaster.CustomLayouts[1]);
            var ribbon = LoadAddIn(app, out var addIn);
            Run(() => pres.Windows[1].Activate());
            List(app);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                // Words are split at spaces; a quoted word ("Title 1") keeps its spaces.
                var words = Regex.Matches(line, "\"([^\"]*)\"|(\\S+)").Cast<Match>().Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Value).ToArray();
                if (words.Length == 0) continue;
                if (words[0] == "quit") break;
                Run(() => Command(app, ribbon, words));
            }
            Run(ribbon.Dispose);
            Run(addIn.OnShutdown);
        }

        private static void Command(PowerPoint.Application app, RibbonManager ribbon, string[] words)
        {
            switch (words[0])
            {
                case "list": List(app); break;
                case "ribbon": PrintRibbon(XElement.Parse(ribbon.GetCustomUI("Microsoft.PowerPoint.Presentation")), 0); break;
                case "slide": app.ActiveWindow.View.GotoSlide(int.Parse(words[1])); break;
                case "select": app.ActiveWindow.View.Slide.Shapes.Range(words.Skip(1).ToArray()).Select(); break;
                case "click": ribbon.OnAction(words[1]); break;
                default: Console.WriteLine("commands: list, ribbon, slide N, select NAME... (quote names with spaces), click CONTROL, quit"); break;
            }
        }

        /// <summary>Prints an add-in's exception and goes on, as PowerPoint reports add-in errors.</summary>
        private static void Run(Action action)
        {
            try { action(); }
            catch (Exception e) { Console.WriteLine("add-in error: " + e.GetType().FullName + ": " + e.Message); }
        }

        private static void List(PowerPoint.Application app)
        {
            var pres = app.ActivePresentation;
            Console.WriteLine($"{pres.Name}: {pres.Slides.Count} slides, {pres.PageSetup.SlideWidth}x{pres.PageSetup.SlideHeight}");
            foreach (PowerPoint.Slide slide in pres.Slides)
            {
                Console.WriteLine($"slide {slide.SlideIndex} ({slide.CustomLayout.Name})");
                foreach (PowerPoint.Shape s in slide.Shapes)
                {
                    var text = s.HasTextFrame == MsoTriState.msoTrue ? " \"" + s.TextFrame.TextRange.Text + "\"" : "";
                    Console.WriteLine($"  {s.Name} {s.Type} at {s.Left},{s.Top} size {s.Width}x{s.Height}{text}");
                }
            }
        }

        private static void PrintRibbon(XElement e, int depth)
        {
            var label = (string)e.Attribute("label");
            if (e.Attribute("id") != null)
                Console.WriteLine($"{new string(' ', depth * 2)}{e.Name.LocalName} {(string)e.Attribute("id")}: \"{label}\"{((string)e.Attribute("visible") == "false" ? " (hidden)" : "")}");
            foreach (var c in e.Elements()) PrintRibbon(c, e.Attribute("id") != null ? depth + 1 : depth);
        }
    }
}
