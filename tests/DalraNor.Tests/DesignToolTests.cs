using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DalraNor.Utils;
using DalraNor.WpfControl;
using Microsoft.Office.Core;
using Microsoft.Office.Tools;
using Xunit;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;

// The tests share one PowerPoint (the stand-in keeps one state per process), so they run one by one.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DalraNor.Tests
{
    /// <summary>
    /// The Design and Navigation pane tools, each through the add-in's own class on a deck built in
    /// the PowerPoint stand-in (the WPF panes and forms around them don't run under Mono).
    /// </summary>
    public class DesignToolTests
    {
        /// <summary>The add-in is loaded once, as the host does (AddInInfo.app reads its Application).</summary>
        static readonly PowerPoint.Application App = Load();

        /// <summary>
        /// Every Application created in this process sees the same PowerPoint state, including the
        /// add-in loaded there.
        /// </summary>
        static PowerPoint.Application Load()
        {
            // Globals takes one add-in per process: the one AddInTests loads.
            _ = AddInTests.Started.Value;
            return new PowerPoint.Application();
        }

        /// <summary>
        /// The added presentation becomes the active one, which tests reach through
        /// App.ActivePresentation. Layout 7 is named "Blank".
        /// </summary>
        static PowerPoint.Slide Deck(int slides = 1)
        {
            var p = App.Presentations.Add();
            for (int i = 1; i <= slides; i++) p.Slides.AddSlide(i, p.SlideMaster.CustomLayouts[7]);
            return p.Slides[1];
        }

        static PowerPoint.Shape Box(PowerPoint.Slide s, string name, float l, float t, float w, float h)
        {
            var b = s.Shapes.AddShape(MsoAutoShapeType.msoShapeRectangle, l, t, w, h);
            b.Name = name;
            return b;
        }

        static PowerPoint.Selection Sel => App.ActiveWindow.Selection;
        static string[] Selected() => Sel.ShapeRange.Cast<PowerPoint.Shape>().Select(x => x.Name).OrderBy(x => x).ToArray();

        [Fact]
        public void Align_moves_one_shape_against_the_slide_and_others_against_the_first()
        {
            // The slide is 960 x 540. A alone goes right to 960 - 200 = 760 and down to 540 - 100
            // = 440, and is centred at 380, 220.
            var s = Deck();
            var a = Box(s, "A", 100, 100, 200, 100);
            var b = Box(s, "B", 300, 300, 50, 40);
            var align = new Align();
            a.Select();
            align.verticalToRight(); align.horizontalToBottom();
            Assert.Equal((760f, 440f), (a.Left, a.Top));
            align.horizontalToCenter(); align.verticalToCenter();
            Assert.Equal((380f, 220f), (a.Left, a.Top));
            align.verticalToLeft(); align.horizontalToTop();
            Assert.Equal((0f, 0f), (a.Left, a.Top));

            // With two shapes, B follows A (100, 100, 200 x 100). Right edges meet at 300 - 50 =
            // 250 and bottoms at 200 - 40 = 160. Centres give 200 - 25 = 175 and 150 - 20 = 130. A
            // itself never moves.
            s.Shapes.Range(new[] { "A", "B" }).Select();
            a.Left = 100; a.Top = 100;
            align.verticalToRight(); align.horizontalToBottom();
            Assert.Equal((250f, 160f), (b.Left, b.Top));
            align.horizontalToCenter(); align.verticalToCenter();
            Assert.Equal((175f, 130f), (b.Left, b.Top));
            align.verticalToLeft(); align.horizontalToTop();
            Assert.Equal((100f, 100f), (b.Left, b.Top));
            Assert.Equal((100f, 100f), (a.Left, a.Top));
        }

        [Fact]
        public void Size_gradient_grades_characters_shapes_and_group_members()
        {
            var s = Deck();
            var t = s.Shapes.AddTextbox(MsoTextOrientation.msoTextOrientationHorizontal, 0, 0, 300, 50);
            t.TextFrame.TextRange.Text = "abcdef";
            // Characters 2 and 5 set the range 10 to 20. Spread over six characters, that is steps
            // of (20 - 10) / 5 = 2, from the first character to the last.
            t.TextFrame.TextRange.Characters(2, 1).Font.Size = 10;
            t.TextFrame.TextRange.Characters(5, 1).Font.Size = 20;
            t.Select();
            new Align().ascendingOrder();
            Assert.Equal(new[] { 10f, 12, 14, 16, 18, 20 }, Enumerable.Range(1, 6).Select(i => t.TextFrame.TextRange.Characters(i, 1).Font.Size));

            // Shapes are resized about their centres, which stay at 130, 110 and 120.
            var boxes = new[] { Box(s, "A", 0, 100, 60, 60), Box(s, "B", 100, 100, 20, 20), Box(s, "C", 200, 100, 40, 40) };
            s.Shapes.Range(new[] { "A", "B", "C" }).Select();
            new Align().descendingOrder();
            Assert.Equal(new[] { 60f, 40, 20 }, boxes.Select(x => x.Height));
            Assert.Equal(new[] { 130f, 110, 120 }, boxes.Select(x => x.Top + x.Height / 2));
            new Align().ascendingOrder();
            Assert.Equal(new[] { 20f, 40, 60 }, boxes.Select(x => x.Width));

            // One group: its members are graded instead of the group, in the asked direction.
            var g = s.Shapes.Range(new[] { "A", "B", "C" }).Group();
            g.Select();
            new Align().descendingOrder();
            Assert.Equal(new[] { 60f, 40, 20 }, g.GroupItems.Cast<PowerPoint.Shape>().Select(x => x.Height));
            new Align().ascendingOrder();
            Assert.Equal(new[] { 20f, 40, 60 }, g.GroupItems.Cast<PowerPoint.Shape>().Select(x => x.Width));
        }

        [Fact]
        public void Guides_add_centre_lines_thirds_and_remove_all()
        {
            Deck();
            var guides = App.ActivePresentation.Guides;
            var guide = new Guide();
            guide.AddHorizontalGuide(); guide.AddVerticalGuide();
            guide.TrisectionHorizontalGuide(); guide.TrisectionVerticalGuide();
            // Centre lines on the 960 x 540 slide are H270 and V480. Thirds are H180, H360, V320
            // and V640.
            Assert.Equal(new[] { "H270", "V480", "H180", "H360", "V320", "V640" },
                guides.Cast<PowerPoint.Guide>().Select(x => (x.Orientation == PowerPoint.PpGuideOrientation.ppHorizontalGuide ? "H" : "V") + x.Position));
            guide.DeleteGuide();
            Assert.Equal(0, guides.Count);
        }
    
        [Fact]
        public void Select_like_the_first_by_the_checked_traits_and_reverse()
        {
            var s = Deck();
            var a = Box(s, "A", 0, 0, 100, 50);
            var b = Box(s, "B", 200, 0, 100, 50);
            var c = Box(s, "C", 400, 0, 100, 50);
            var d = Box(s, "D", 0, 200, 80, 50);
            c.Fill.ForeColor.RGB = 0xFF;
            var selete = new Selete();
            a.Select();
            // With only the first flag, D (80 wide) drops out. With only the fourth flag, C (red
            // fill) drops out.
            selete.select(true, false, false, false, false);
            Assert.Equal(new[] { "A", "B", "C" }, Selected());
            a.Select();
            selete.select(false, false, false, true, false);
            Assert.Equal(new[] { "A", "B", "D" }, Selected());
            a.Select();
            selete.select(true, true, false, true, true);
            Assert.Equal(new[] { "A", "B" }, Selected());
            a.Select();
            // Reverse selects every shape on the slide except the current selection.
            selete.reverse();
            Assert.Equal(new[] { "B", "C", "D" }, Selected());
        }

        [Fact]
        public void Select_like_the_first_and_reverse_inside_a_group_cover_its_members()
        {
            var s = Deck();
            Box(s, "A", 0, 0, 100, 50); Box(s, "B", 200, 0, 100, 50); Box(s, "C", 400, 0, 100, 50); Box(s, "D", 0, 200, 80, 50);
            var selete = new Selete();
            var g = s.Shapes.Range(new[] { "B", "C", "D" }).Group();
            g.GroupItems["B"].Select();
            selete.select(true, false, false, false, false);
            // Inside a group, the result is a child range of the group's members.
            Assert.Equal(new[] { "B", "C" }, Sel.ChildShapeRange.Cast<PowerPoint.Shape>().Select(x => x.Name).OrderBy(x => x));
            g.GroupItems["B"].Select();
            selete.reverse();
            Assert.Equal(new[] { "C", "D" }, Sel.ChildShapeRange.Cast<PowerPoint.Shape>().Select(x => x.Name).OrderBy(x => x));
        }

        [Fact]
        public void Traverse_visits_group_members_nested_between_start_and_end()
        {
            var s = Deck();
            Box(s, "A", 0, 0, 10, 10); Box(s, "B", 0, 0, 10, 10); Box(s, "C", 0, 0, 10, 10);
            s.Shapes.Range(new[] { "B", "C" }).Group().Name = "G";
            Box(s, "D", 0, 0, 10, 10);
            s.Shapes.Range(new[] { "A", "G" }).Group().Name = "H";
            var log = new List<string>();
            var walk = new ShapesTraverse(s.Shapes);
            walk.StartEvent += () => log.Add("(");
            walk.EndEvent += () => log.Add(")");
            var all = walk.Run((shape, isGroup) => log.Add(shape.Name));
            // Shapes come topmost first (D before H, C before B). A group's members are wrapped by
            // StartEvent and EndEvent.
            Assert.Equal("( D H ( G ( C B ) A ) )", string.Join(" ", log));
            // All six shapes: A, B, C, D and the groups G and H.
            Assert.Equal(6, all.Length);
            // A callback returning false keeps a group closed.
            Assert.Equal(new[] { "D", "H" }, new ShapesTraverse(s.Shapes).Run((shape, isGroup) => false).Select(x => x.Name));
        }

        [Fact]
        public void Selected_range_is_the_child_range_inside_a_group_and_nothing_runs_the_fallback()
        {
            var s = Deck();
            Box(s, "A", 0, 0, 10, 10); Box(s, "B", 0, 0, 10, 10);
            var g = s.Shapes.Range(new[] { "A", "B" }).Group();
            string got = null;
            // With nothing selected, only the fallback runs.
            ShapesTraverse.getSelectShapeRange((r, child) => got = "range", () => got = "none");
            Assert.Equal("none", got);
            g.GroupItems["B"].Select();
            // The second argument is True when the range lies inside a group.
            ShapesTraverse.getSelectShapeRange((r, child) => got = r[1].Name + child);
            Assert.Equal("BTrue", got);
        }

        [Fact]
        public void Slides_for_the_current_one_all_or_a_page_list_with_or_without_hidden()
        {
            var s = Deck(5);
            var slides = App.ActivePresentation.Slides;
            slides[3].SlideShowTransition.Hidden = MsoTriState.msoTrue;
            App.ActiveWindow.View.GotoSlide(3);
            Func<List<PowerPoint.Slide>, string> idx = l => string.Join(",", l.Select(x => x.SlideIndex));
            // Slide 3, the current slide, is hidden. Without the second flag it is left out, so
            // the current-slide list is empty.
            Assert.Equal("", idx(Tools.getSlides(false)));
            Assert.Equal("3", idx(Tools.getSlides(false, true)));
            Assert.Equal("1,2,4,5", idx(Tools.getSlides(true)));
            Assert.Equal("1,2,3,4,5", idx(Tools.getSlides(true, true)));
            var pages = new[] { new SlideRangeData.SlidePage { startPage = 4, endPage = 2 }, new SlideRangeData.SlidePage { startPage = 5, endPage = 5 } };
            // A page range may run backwards: 4 to 2 gives 2, 3 and 4. Hidden slide 3 is dropped
            // unless asked for.
            Assert.Equal("2,4,5", idx(Tools.getSlides(pages)));
            Assert.Equal("2,3,4,5", idx(Tools.getSlides(pages, true)));
        }

        [Fact]
        public void Export_turns_the_selected_shapes_into_pictures_in_place()
        {
            var s = Deck();
            Box(s, "A", 100, 100, 200, 100);
            Box(s, "B", 400, 100, 60, 60);
            s.Shapes.Range(new[] { "A", "B" }).Select();
            new Export().exportToPNG();
            // Substring(3) drops the "mso" prefix of the shape type. Each picture keeps the place
            // and size of the shape it replaces.
            Assert.Equal(new[] { "Picture 100,100 200x100", "Picture 400,100 60x60" },
                s.Shapes.Cast<PowerPoint.Shape>().Select(x => $"{x.Type.ToString().Substring(3)} {x.Left},{x.Top} {x.Width}x{x.Height}").OrderBy(x => x));
            Assert.Equal(new[] { s.Shapes[1].Name, s.Shapes[2].Name }.OrderBy(x => x), Selected());
            new Export().exportToJPG();
            Assert.Equal(new[] { s.Shapes[1].Name, s.Shapes[2].Name }.OrderBy(x => x), Selected());
        }

        /// <summary>
        /// A thumbnail click raises its src, which DesignTaskPane hands to execFunc: every command name
        /// execFunc dispatches is the src of one of LayoutUserControl's entries.
        /// </summary>
        [Fact]
        public void Design_pane_control_raises_every_command_name_execFunc_runs()
        {
            // A type read from the built assembly that holds the given type.
            Func<Type, string, Mono.Cecil.TypeDefinition> read = (near, name) => Mono.Cecil.ModuleDefinition.ReadModule(near.Assembly.Location).GetType(name);
            // The WPF control cannot be built here, so its constructor and execFunc are read as
            // IL.
            var control = read(typeof(SlideRangeData), "DalraNor.WpfControl.LayoutUserControl");
            var pane = read(typeof(Export), "DalraNor.DesignTaskPane");
            Func<Mono.Cecil.MethodDefinition, IEnumerable<Mono.Cecil.Cil.Instruction>> code = m => m.Body.Instructions;
            var srcs = code(control.Methods.Single(m => m.IsConstructor && !m.IsStatic))
                .Where(i => (i.Operand as Mono.Cecil.MethodReference)?.DeclaringType.Name == "imgData")
                .Select(i => i.Previous.OpCode == Mono.Cecil.Cil.OpCodes.Ldstr ? i.Previous : i.Previous.Previous)
                .Select(i => (string)i.Operand).ToList();
            var names = code(pane.Methods.Single(m => m.Name == "execFunc"))
                .Where(i => i.OpCode == Mono.Cecil.Cil.OpCodes.Ldstr).Select(i => (string)i.Operand).ToList();
            // execFunc compares against exactly 28 command names.
            Assert.Equal(28, names.Count);
            Assert.Empty(names.Except(srcs));
        }

        [Fact]
        public void Batch_export_numbers_pictures_in_a_folder_named_after_the_presentation()
        {
            var dir = Path.Combine(TestEnvironment.AppData, "batch");
            // A fresh folder, so numbering starts at 1.
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
            Directory.CreateDirectory(dir);
            var file = Path.Combine(dir, "a.pptx");
            // An empty package on disk gives the presentation a path and a name, "a".
            using (var d = DocumentFormat.OpenXml.Packaging.PresentationDocument.Create(file, DocumentFormat.OpenXml.PresentationDocumentType.Presentation))
                d.AddPresentationPart().Presentation = new DocumentFormat.OpenXml.Presentation.Presentation();
            var p = App.Presentations.Open(file);
            var s = p.Slides.AddSlide(1, null);
            Box(s, "A", 0, 0, 72, 36); Box(s, "B", 0, 0, 36, 36);
            s.Shapes.Range(new[] { "A", "B" }).Select();
            new Export().exportByBatch();
            Assert.Equal(new[] { "a_1.png", "a_2.png" }, Directory.GetFiles(Path.Combine(dir, "a")).Select(Path.GetFileName).OrderBy(x => x));

            // A gap left by a deleted picture: the next numbers skip the name still taken.
            File.Delete(Path.Combine(dir, "a", "a_1.png"));
            new Export().exportByBatch();
            // After a_1 is deleted, numbering does not refill it: the next two pictures become a_3
            // and a_4.
            Assert.Equal(new[] { "a_2.png", "a_3.png", "a_4.png" }, Directory.GetFiles(Path.Combine(dir, "a")).Select(Path.GetFileName).OrderBy(x => x));
            // The other version's batch export numbers its pictures the same way.
            new export().exportByBatch();
            // Min removes the name that sorts first.
            File.Delete(Directory.GetFiles(Path.Combine(dir, "a文稿元素图片")).Min());
            new export().exportByBatch();
            // This takes the single digit before ".png". It only holds while numbers stay below
            // 10.
            Assert.Equal(new[] { "2", "3", "4" }, Directory.GetFiles(Path.Combine(dir, "a文稿元素图片")).Select(x => x.Substring(x.Length - 5, 1)).OrderBy(x => x));

            // An unsaved presentation has no folder to export beside: the user is asked to save it.
            var unsaved = Deck();
            // An unsaved presentation has no folder. The check is that nothing was created under
            // the root using its name.
            var root = Path.GetFullPath("/" + App.ActivePresentation.Name);
            Box(unsaved, "C", 0, 0, 72, 36).Select();
            Dismissing(() => new Export().exportByBatch());
            Dismissing(() => new export().exportByBatch());
            Assert.False(Directory.Exists(root));
            Assert.False(Directory.Exists(root + "文稿元素图片"));
        }

        [Fact]
        public void Path_copy_puts_a_copy_of_the_last_shape_on_each_node_of_the_paths()
        {
            var s = Deck();
            Box(s, "Path", 100, 100, 200, 100);
            Box(s, "Dot", 0, 0, 10, 10);
            s.Shapes.Range(new[] { "Path", "Dot" }).Select();
            new Copy().copyPath();
            // The dots are 10 x 10, so adding 5 gives each copy's centre.
            var copies = s.Shapes.Cast<PowerPoint.Shape>().Skip(2).Select(x => (x.Left + 5, x.Top + 5)).ToList();
            Assert.Equal(s.Shapes["Path"].Nodes.Count, copies.Count);
            // The rectangle's bottom-right node, at 100 + 200 and 100 + 100.
            Assert.Contains((300f, 200f), copies);
            Assert.Equal(new[] { "Path" }, Selected());
        }

        [Fact]
        public void Delete_blank_text_boxes_the_edited_shape_and_text_margins_past_pictures()
        {
            var s = Deck(2);
            Func<PowerPoint.Slide, string[]> names = x => x.Shapes.Cast<PowerPoint.Shape>().Select(y => y.Name).OrderBy(y => y).ToArray();
            s.Shapes.AddTextbox(MsoTextOrientation.msoTextOrientationHorizontal, 0, 0, 100, 20).Name = "Blank";
            var text = s.Shapes.AddTextbox(MsoTextOrientation.msoTextOrientationHorizontal, 0, 50, 100, 20);
            text.Name = "Text";
            text.TextFrame.TextRange.Text = "kept";
            Box(s, "Rect", 0, 100, 50, 50);
            // The empty text box goes. The one with text and the rectangle stay.
            new AutoDelete().deleteShapeText();
            Assert.Equal(new[] { "Rect", "Text" }, names(s));
            s.Shapes.AddTextbox(MsoTextOrientation.msoTextOrientationHorizontal, 0, 0, 100, 20).Name = "Blank";
            new autoDelete().deleteShapeText();
            Assert.Equal(new[] { "Rect", "Text" }, names(s));
            // Text being edited: only the shape holding it goes.
            text.TextFrame.TextRange.Select();
            new AutoDelete().deleteShape();
            Assert.Equal(new[] { "Rect" }, names(s));

            var file = Path.Combine(TestEnvironment.AppData, "margin.png");
            new System.Drawing.Bitmap(4, 4).Save(file);
            var other = App.ActivePresentation.Slides[2];
            other.Shapes.AddPicture(file, MsoTriState.msoFalse, MsoTriState.msoTrue, 0, 0);
            var box = other.Shapes.AddTextbox(MsoTextOrientation.msoTextOrientationHorizontal, 0, 0, 100, 20);
            // The margin tool works on the selected slides. The picture comes first on slide 2 and
            // does not stop the text box after it.
            App.ActivePresentation.Slides.Range(new[] { 2 }).Select();
            new AutoDelete().deleteTextMargin();
            Assert.Equal(0f, box.TextFrame2.MarginLeft);
        }

        [Fact]
        public void Delete_layouts_removes_only_the_layouts_no_slide_uses()
        {
            Deck(2);
            var layouts = App.ActivePresentation.SlideMaster.CustomLayouts;
            // Both slides use layout 7, so every other layout is unused and removed. The tool ends
            // with a message box.
            Dismissing(() => new AutoDelete().deleteMaster());
            Assert.Equal(new[] { "Blank" }, layouts.Cast<PowerPoint.CustomLayout>().Select(x => x.Name));
        }

        [Fact]
        public void Trigger_shows_and_hides_a_task_pane()
        {
            var pane = new Factory().CreateCustomTaskPaneCollection(null, null, "", "", null).Add(new System.Windows.Forms.UserControl(), "Navigation", null);
            // Each call flips the pane's visibility.
            Tools.Trigger(pane);
            Assert.True(pane.Visible);
            Tools.Trigger(pane);
            Assert.False(pane.Visible);
        }

        /// <summary>Runs a tool that ends with a message box and closes the box as the user would.</summary>
        static void Dismissing(Action tool)
        {
            // An exception on the worker is kept and rethrown on the test thread, so xunit sees
            // it.
            Exception error = null;
            var t = new System.Threading.Thread(() => { try { tool(); } catch (Exception e) { error = e; } });
            // Message boxes need a single-threaded apartment.
            t.SetApartmentState(System.Threading.ApartmentState.STA);
            t.Start();
            // Polls every 50 ms. After 200 rounds, about 10 s, the tool counts as hung.
            for (int i = 0; !t.Join(50); i++)
            {
                Assert.True(i < 200, "the tool did not finish");
                // A form has to be closed on its own thread. The list is copied because closing
                // changes OpenForms.
                foreach (var f in System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().ToList()) f.Invoke((Action)f.Close);
            }
            if (error != null) throw error;
        }
    }
}
