using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using DalraNor.Common;
using DalraNor.Ipc;
using DocumentFormat.OpenXml.Packaging;
using Microsoft.Office.Tools.Ribbon;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;
using P = DocumentFormat.OpenXml.Presentation;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;

namespace DalraNor.Tests
{
    /// <summary>
    /// The IPC jobs through IpcApp/IpcEvent, with this test as the companion: it serves the add-in's
    /// pipe (Constant.PipeName) and a folder of files on 127.0.0.1.
    /// </summary>
    public class IpcTests
    {
        /// <summary>
        /// Created once and shared by every test: the pipe server, the ribbon of the add-in that
        /// AddInTests starts, and the two ends of the stream.
        /// </summary>
        static readonly Lazy<(RibbonManager ribbon, StreamReader read, StreamWriter write)> Pipe = new Lazy<(RibbonManager, StreamReader, StreamWriter)>(() =>
        {
            // The companion the add-in launches gets its pipe name through Process arguments, where
            // Mono drops the backslashes: this server is the one the add-in's client finds.
            var server = new NamedPipeServerStream(Config.Constant.PipeName, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
            // Listening starts before AddInTests.Started is read, so a client that connects while
            // the add-in starts finds the server waiting.
            var connected = server.WaitForConnectionAsync();
            var ribbon = AddInTests.Started.Value.ribbon;
            Assert.True(connected.Wait(20000), "the add-in's pipe client did not connect");
            // AutoFlush sends each WriteLine to the add-in at once; without it a message could
            // stay in the writer's buffer while a test waits for its effect.
            var pipe = (ribbon, new StreamReader(server), new StreamWriter(server) { AutoFlush = true });
            // Under Mono the dispatcher's first run fails (WindowManager's WPF-typed fields): retry.
            for (int i = 0; i < 3 && Menu.user_login.Label != "立即登录 >"; i++)
            {
                // A logout is the probe: it is the message that sets the login label, so the label
                // shows whether the dispatcher handled it.
                pipe.Item3.WriteLine(Line("login", new { err = "logout" }));
                Until(() => Menu.user_login.Label == "立即登录 >", 3000);
            }
            return pipe;
        });

        internal static readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
        internal static readonly Lazy<string> Http = new Lazy<string>(() =>
        {
            // Binding port 0 lets the system pick a free port; the listener is stopped only to
            // free that number for HttpListener.
            var port = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            port.Start();
            var url = "http://127.0.0.1:" + ((IPEndPoint)port.LocalEndpoint).Port + "/";
            port.Stop();
            var http = new HttpListener();
            http.Prefixes.Add(url);
            http.Start();
            Task.Run(() =>
            {
                // Requests are served one at a time, so the slow file holds up any other request
                // for its 3 s.
                while (true)
                {
                    var c = http.GetContext();
                    // The delay leaves time for an abort to arrive while this download is still
                    // pending.
                    if (c.Request.Url.AbsolutePath == "/slow.pptx") Thread.Sleep(3000);
                    // Files are keyed by the path without its leading slash; an unknown name
                    // leaves body null and gets a 404 with no body.
                    Files.TryGetValue(c.Request.Url.AbsolutePath.TrimStart('/'), out var body);
                    c.Response.StatusCode = body == null ? 404 : 200;
                    // A client that gave up (an aborted download) must not end the server.
                    try
                    {
                        if (body != null) c.Response.OutputStream.Write(body, 0, body.Length);
                        c.Response.Close();
                    }
                    catch (Exception) { }
                }
            });
            return url;
        });

        static Menu Menu => Globals.Ribbons.Ribbon1;

        /// <summary>
        /// The payload is serialized twice: "ping" carries it as a JSON string inside the outer
        /// message, next to the method.
        /// </summary>
        static string Line(string method, object payload) => JsonConvert.SerializeObject(new { action = "ping", data = "message", method, ping = JsonConvert.SerializeObject(payload) });

        static void Send(string method, object payload) => Pipe.Value.write.WriteLine(Line(method, payload));

        static JObject Receive()
        {
            // The 5 s bound makes a missing reply fail the test instead of blocking it.
            var line = Pipe.Value.read.ReadLineAsync();
            Assert.True(line.Wait(5000), "no message from the add-in");
            return JObject.Parse(line.Result);
        }

        /// <summary>Waits for done; the add-in's thread may be changing the slide meanwhile, so a check
        /// that fails on a half-made change counts as not done yet.</summary>
        static bool Until(Func<bool> done, int ms = 5000)
        {
            Func<bool> check = () => { try { return done(); } catch (Exception) { return false; } };
            // Polls every 50 ms; the check after the loop gives the result at the deadline even if
            // the last poll came just before it.
            for (var end = DateTime.Now.AddMilliseconds(ms); !check() && DateTime.Now < end;) Thread.Sleep(50);
            return check();
        }

        [Fact]
        public void Load_launches_the_companion_and_the_pipe_connects()
        {
            _ = Pipe.Value;
            Assert.Equal(Env.getElectronPath(), IpcApp.electronProcess.StartInfo.FileName);
            // The companion gets the pipe name and the channel as two space-separated arguments.
            Assert.Equal(Config.Constant.PipeName + " " + Env.channel, IpcApp.electronProcess.StartInfo.Arguments);
            Assert.True(IpcApp.namedPipeIpc.IsConnected);
        }

        [Fact]
        public void Account_and_template_buttons_send_their_route()
        {
            Pipe.Value.ribbon.OnAction("user_memberCenter");
            var m = Receive();
            Assert.Equal(("render", "eval", "/plugin/open_route"), ((string)m["target"], (string)m["channel"], (string)m["key"]));
            Assert.Equal(new[] { "open", "/plugin/member_center" }, m["args"].ToObject<string[]>());

            Pipe.Value.ribbon.OnAction("tem_icon");
            m = Receive();
            Assert.Equal("evaluateScript", (string)m["key"]);
            Assert.Equal(new[] { "useInsertTemplateStore.instance.showPanel", "icon" }, m["args"].ToObject<string[]>());
        }

        [Fact]
        public void Login_shortens_the_name_and_logout_restores_the_defaults()
        {
            _ = Pipe.Value;
            // Png returns a data URL, and the part after the comma is the base64 image, which the
            // server returns as photo.png.
            Files["photo.png"] = Convert.FromBase64String(Png(40, 40).Split(',')[1]);
            object Info(string name, bool vip) => new { err = "ok", data = new { info = new { photoUrl = Http.Value + "photo.png", name, isVip = vip } } };

            Send("login", Info("ABCDEFG", true));
            // A seven-letter name is cut to its first four letters plus "..."; a four-letter name
            // stays whole.
            Assert.True(Until(() => Menu.user_login.Label == "ABCD...个性自定义角标"));
            Assert.Equal(40, Menu.user_login.Image.Width);
            Assert.Equal("高级版已激活，点此查看会员有效期 >", Menu.vipBtn.Label);
            Send("login", Info("ABCD", false));
            Assert.True(Until(() => Menu.user_login.Label == "ABCD个性自定义角标"));
            Assert.Equal("VIP登录 >>", Menu.vipBtn.Label);

            // The file is written first so that logout deleting it can be seen.
            File.WriteAllText(Cache.CachePath.userTxt, "user");
            Send("login", new { err = "logout" });
            Assert.True(Until(() => Menu.user_login.Label == "立即登录 >"));
            Assert.False(File.Exists(Cache.CachePath.userTxt));
        }

        [Fact]
        public void A_message_that_fails_is_logged_and_the_next_ones_are_handled()
        {
            _ = Pipe.Value;
            // The label is cleared so only the last logout can set it; the three messages before
            // it are bad JSON, an unknown method and a message with no err key, and none may stop
            // the fourth.
            Menu.user_login.Label = "";
            Pipe.Value.write.WriteLine("not json");
            Send("unknown", new { err = "logout" });
            Send("login", new { data = "no err key" });
            Send("login", new { err = "logout" });
            Assert.True(Until(() => Menu.user_login.Label == "立即登录 >"));
        }

        [Fact]
        public void Template_download_opens_the_deck_from_the_cache_or_the_url_and_abort_cancels_it()
        {
            _ = Pipe.Value;
            var app = new PowerPoint.Application();
            // One deck is served under two names, one of which the server delays.
            Files["tpl.pptx"] = Files["slow.pptx"] = Deck();
            var cached = Path.Combine(Cache.CacheId.Ppt.path, "cached.pptx");
            File.WriteAllBytes(cached, Files["tpl.pptx"]);
            Func<string, PowerPoint.Presentation> opened = prefix => app.Presentations.Cast<PowerPoint.Presentation>().FirstOrDefault(p => p.Name.StartsWith(prefix));
            object Args(string url, string cache) => new { err = "downTemplate", args = new { downUrl = url, type = "模板", downCachePath = cache, cancelDownId = "1" } };

            // A cached path outside the cache folder is not opened: the URL is downloaded.
            Send("download", Args(Http.Value + "tpl.pptx", Path.Combine(TestEnvironment.AppData, "..", "DalraNor.Tests.dll")));
            // A deck from the URL opens under a name starting "Rallevik_DownFile"; Deck has two
            // slides.
            Assert.True(Until(() => opened("Rallevik_DownFile") != null));
            Assert.Equal(2, opened("Rallevik_DownFile").Slides.Count);
            opened("Rallevik_DownFile").Close();

            // The URL gives a 404, so the deck that opens must come from the cached path inside
            // the cache folder.
            Send("download", Args(Http.Value + "none.pptx", cached));
            Assert.True(Until(() => opened("cached.pptx") != null));

            Send("download", Args(Http.Value + "slow.pptx", null));
            Thread.Sleep(500);
            Send("abort", "");
            // 3.5 s after the abort the delayed response has arrived, so a download that was not
            // cancelled would have opened by now.
            Thread.Sleep(3500);
            Assert.Null(opened("Rallevik_DownFile"));
        }

        [Fact]
        public void Template_download_that_fails_opens_nothing()
        {
            _ = Pipe.Value;
            var log = Path.Combine(Cache.CacheId.Log.path, DateTime.Now.ToString("yyyy_MM_dd") + ".log");
            // Splitting on the marker gives one piece more than its count; the test compares
            // before and after, so entries from earlier tests do not count.
            Func<int> errors = () => File.Exists(log) ? File.ReadAllText(log).Split(new[] { "OpenTemplateErr" }, StringSplitOptions.None).Length : 0;
            var before = errors();
            Send("download", new { err = "downTemplate", args = new { downUrl = Http.Value + "missing.pptx", type = "模板", cancelDownId = "1" } });
            // Opening the failed download would log OpenTemplateErr.
            Assert.False(Until(() => errors() > before, 2000));
        }

        static string Png(int w, int h)
        {
            var png = new MemoryStream();
            new System.Drawing.Bitmap(w, h).Save(png, System.Drawing.Imaging.ImageFormat.Png);
            return "data:image/png;base64," + Convert.ToBase64String(png.ToArray());
        }

        static PowerPoint.Slide Slide()
        {
            var p = new PowerPoint.Application().Presentations.Add();
            return p.Slides.AddSlide(1, p.SlideMaster.CustomLayouts[7]);
        }

        [Fact]
        public void Material_is_inserted_centred_at_the_slide_scale_and_the_state_replied()
        {
            _ = Pipe.Value;
            var slide = Slide();
            // Sizes are for a 1920-wide slide: this one is 960 wide, so everything is halved.
            Send("download", new { err = "downMaterial", args = new { downUrl = Png(10, 10), type = "png", width = 384, height = 216, cancelDownId = "7" } });
            // The reply carries the state and the cancelDownId it answers.
            Assert.Equal(new[] { "insertState", "completed", "7" }, Receive()["args"].ToObject<string[]>());
            Send("download", new { err = "downMaterial", args = new { downUrl = Png(200, 100), type = "png", width = 0, height = 0, cancelDownId = "8" } });
            Assert.Equal("8", (string)Receive()["args"][2]);
            var shapes = slide.Shapes.Cast<PowerPoint.Shape>().Select(x => (x.Left, x.Top, x.Width, x.Height));
            // On a 960×540 slide: 384×216 halves to 192×108 at ((960−192)/2, (540−108)/2) = (384,
            // 216); width and height 0 take the image's 200×100, halved to 100×50 at (430, 245).
            Assert.Equal(new[] { (384f, 216f, 192f, 108f), (430f, 245f, 100f, 50f) }, shapes);
            // An SVG material is cached as the SVG text in a .svg file.
            var svg = "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"40\" height=\"20\"/>";
            Send("download", new { err = "downMaterial", args = new { downUrl = "data:image/svg+xml;base64," + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(svg)), type = "icon", width = 40, height = 20, cancelDownId = "9" } });
            Assert.Equal("completed", (string)Receive()["args"][1]);
            // Single() also checks that the two PNG inserts left no .svg file.
            Assert.Equal(svg, File.ReadAllText(Directory.GetFiles(Cache.CacheId.Img.path, "*_img.svg").Single()).Trim());
            // The pictures the insert cached are not left for the cache-cleaning test.
            foreach (var f in Directory.GetFiles(Cache.CacheId.Img.path, "*_img.*")) File.Delete(f);
        }

        static PowerPoint.Shape Picture(PowerPoint.Slide slide)
        {
            var file = Path.Combine(TestEnvironment.AppData, "pic.png");
            File.WriteAllBytes(file, Convert.FromBase64String(Png(30, 30).Split(',')[1]));
            // A 30×30 image stretched to a 120×80 box at (100, 50).
            return slide.Shapes.AddPicture(file, Microsoft.Office.Core.MsoTriState.msoFalse, Microsoft.Office.Core.MsoTriState.msoTrue, 100, 50, 120, 80);
        }

        [Fact]
        public void Koutu_exports_the_selected_picture_at_its_size_and_sends_it()
        {
            _ = Pipe.Value;
            var picture = Picture(Slide());
            picture.Select();
            Pipe.Value.ribbon.OnAction("koutu");
            // The route is sent in quotes and the export is at the shape's 120×80 size, not the
            // image's 30×30.
            Assert.Equal(new[] { "'/plugin/koutu'", Cache.CachePath.koutuPng }, Receive()["args"].ToObject<string[]>());
            using (var png = System.Drawing.Image.FromStream(new MemoryStream(File.ReadAllBytes(Cache.CachePath.koutuPng))))
                Assert.Equal((120, 80, System.Drawing.Imaging.ImageFormat.Png), (png.Width, png.Height, png.RawFormat));
            // The selected shape is kept as the one a later replace swaps out.
            Assert.Same(picture, IpcEvent.koutuShape);
        }

        [Fact]
        public void Koutu_replace_swaps_the_picture_at_its_place_and_name_and_again_on_the_new_one()
        {
            _ = Pipe.Value;
            var slide = Slide();
            // Set directly, so this test does not depend on the koutu button.
            var before = IpcEvent.koutuShape = Picture(slide);
            before.Name = "Cut";
            Func<(string, float, float, float, float)[]> shapes = () => slide.Shapes.Cast<PowerPoint.Shape>().Select(x => (x.Name, x.Left, x.Top, x.Width, x.Height)).ToArray();
            // Done once the add-in's thread has put a new picture in the shape's place and named it.
            Func<bool> replaced = () => IpcEvent.koutuShape != before && shapes().Length == 1 && shapes()[0].Item1 == "Cut";

            Send(Config.IpcEvent.MUSTANG_KOUTU_IMAGE_REPLACE, new { args = new { option = Png(50, 40), isResize = true } });
            Assert.True(Until(replaced));
            // With isResize the new 50×40 picture takes the old box; without it it keeps its own
            // size at the same top-left.
            Assert.Equal(("Cut", 100f, 50f, 120f, 80f), shapes()[0]);
            // Moved to the new shape so the second wait needs yet another replacement.
            before = IpcEvent.koutuShape;
            Send(Config.IpcEvent.MUSTANG_KOUTU_IMAGE_REPLACE, new { args = new { option = Png(50, 40), isResize = false } });
            Assert.True(Until(replaced));
            Assert.Equal(("Cut", 100f, 50f, 50f, 40f), shapes()[0]);
        }

        [Fact]
        public void Embedding_a_templates_fonts_copies_each_style_of_a_font_into_its_own_part()
        {
            const string rel = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
            string src = Path.Combine(TestEnvironment.AppData, "fonts.pptx"), target = Path.Combine(TestEnvironment.AppData, "target.pptx");
            File.WriteAllBytes(target, Deck());
            using (var doc = PresentationDocument.Create(src, DocumentFormat.OpenXml.PresentationDocumentType.Presentation))
            {
                var pp = doc.AddPresentationPart();
                pp.Presentation = new P.Presentation();
                pp.Presentation.AddNamespaceDeclaration("r", rel);
                foreach (var id in new[] { "fR", "fB" })
                    using (var s = pp.AddFontPart(FontPartType.FontData, id).GetStream()) s.WriteByte((byte)id[1]);
                pp.Presentation.EmbeddedFontList = new P.EmbeddedFontList(new P.EmbeddedFont(new P.Font { Typeface = "F" }, new P.RegularFont { Id = "fR" }, new P.BoldFont { Id = "fB" }));
            }
            new DalraNor.Utils.ParsePPT().AddEmbedFont(src, target);
            using (var doc = PresentationDocument.Open(target, false))
            {
                var pp = doc.PresentationPart;
                // The first child is the Font element; the rest are the style references.
                var styles = pp.Presentation.EmbeddedFontList.GetFirstChild<P.EmbeddedFont>().ChildElements.Skip(1);
                // "RB" means regular and bold each point to their own part with their own bytes,
                // in order.
                Assert.Equal("RB", string.Concat(styles.Select(c => { using (var s = pp.GetPartById(c.GetAttribute("id", rel).Value).GetStream()) return (char)s.ReadByte(); })));
            }
        }

        /// <summary>A two-slide .pptx with one layout.</summary>
        static byte[] Deck()
        {
            var ms = new MemoryStream();
            using (var doc = PresentationDocument.Create(ms, DocumentFormat.OpenXml.PresentationDocumentType.Presentation))
            {
                var pp = doc.AddPresentationPart();
                pp.Presentation = new P.Presentation();
                var mp = pp.AddNewPart<SlideMasterPart>("m");
                var lp = mp.AddNewPart<SlideLayoutPart>("l");
                lp.SlideLayout = new P.SlideLayout(new P.CommonSlideData(new P.ShapeTree()) { Name = "Blank" });
                lp.AddPart(mp);
                // PresentationML wants master and layout ids from 2^31 and slide ids from 256;
                // 12192000×6858000 EMU is the 960×540 pt slide.
                mp.SlideMaster = new P.SlideMaster(new P.CommonSlideData(new P.ShapeTree()), new P.SlideLayoutIdList(new P.SlideLayoutId { Id = 2147483649U, RelationshipId = "l" }));
                var ids = new P.SlideIdList();
                for (int i = 0; i < 2; i++)
                {
                    var sp = pp.AddNewPart<SlidePart>("s" + i);
                    sp.Slide = new P.Slide(new P.CommonSlideData(new P.ShapeTree()));
                    sp.AddPart(lp);
                    ids.Append(new P.SlideId { Id = (uint)(256 + i), RelationshipId = "s" + i });
                }
                pp.Presentation.Append(new P.SlideMasterIdList(new P.SlideMasterId { Id = 2147483648U, RelationshipId = "m" }), ids, new P.SlideSize { Cx = 12192000, Cy = 6858000 });
            }
            // Read after the document is disposed, which writes the package into the stream.
            return ms.ToArray();
        }
    }
}
