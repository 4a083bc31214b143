// A plain stand-in for PowerPoint's object model (namespace Microsoft.Office.Interop.PowerPoint):
// an in-memory application with presentations, windows, selection, slides, layouts and guides.
// Only the members this project calls, under the names, parameters and enum values of Microsoft's
// documentation. It is not Microsoft's code. Like PowerPoint, which runs one instance, every
// Application object works on the same state; the application raises its own events when that
// state changes (a window opened or activated, the selection changed, a presentation closed).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.PowerPoint
{
    public enum PpSelectionType { ppSelectionNone = 0, ppSelectionSlides = 1, ppSelectionShapes = 2, ppSelectionText = 3 }
    public enum PpGuideOrientation { ppHorizontalGuide = 1, ppVerticalGuide = 2 }
    public enum PpPasteDataType
    {
        ppPasteDefault = 0, ppPasteBitmap = 1, ppPasteEnhancedMetafile = 2, ppPasteMetafilePicture = 3, ppPasteGIF = 4,
        ppPasteJPG = 5, ppPastePNG = 6, ppPasteText = 7, ppPasteHTML = 8, ppPasteRTF = 9, ppPasteOLEObject = 10, ppPasteShape = 11
    }
    public enum PpShapeFormat { ppShapeFormatGIF = 0, ppShapeFormatJPG = 1, ppShapeFormatPNG = 2, ppShapeFormatBMP = 3, ppShapeFormatWMF = 4, ppShapeFormatEMF = 5 }
    public enum PpExportMode { ppRelativeToSlide = 1, ppClipRelativeToSlide = 2, ppScaleToFit = 3, ppScaleXY = 4 }
    public enum PpAlertLevel { ppAlertsNone = 1, ppAlertsAll = 2 }

    public delegate void EApplication_WindowActivateEventHandler(Presentation Pres, DocumentWindow Wn);
    public delegate void EApplication_WindowSelectionChangeEventHandler(Selection Sel);
    public delegate void EApplication_PresentationCloseEventHandler(Presentation Pres);

    /// <summary>The errors PowerPoint raises through COM.</summary>
    internal static class PowerPointError
    {
        internal static COMException Invalid(string what) => new COMException(what + " : Invalid request.", unchecked((int)0x80048240));
        internal static COMException NotFound(object index) => new COMException("Item " + index + " not found in the collection.", unchecked((int)0x80070057));
        internal static COMException Range(object index) => new COMException("Index out of bounds: " + index, unchecked((int)0x8007000B));
        internal static T At<T>(IList<T> list, object index, Func<T, string> name)
        {
            if (index is string s)
            {
                foreach (var item in list) if (string.Equals(name(item), s, StringComparison.OrdinalIgnoreCase)) return item;
                throw NotFound(s);
            }
            int i = Convert.ToInt32(index);
            if (i < 1 || i > list.Count) throw Range(index);
            return list[i - 1];
        }
        internal static List<T> Pick<T>(IList<T> list, object index, Func<T, string> name)
        {
            if (index == null || index == Type.Missing) return list.ToList();
            if (index is string || !(index is IEnumerable many)) return new List<T> { At(list, index, name) };
            var picked = many.Cast<object>().Select(i => At(list, i, name)).ToList();
            return picked.Count > 0 ? picked : throw Invalid("Range : The array is empty");
        }
    }

    /// <summary>The state of the one running PowerPoint.</summary>
    internal sealed class AppState
    {
        internal static AppState Current = new AppState();
        internal readonly List<Presentation> presentations = new List<Presentation>();
        internal readonly List<DocumentWindow> windows = new List<DocumentWindow>();
        internal DocumentWindow active;
        internal readonly CommandBars commandBars = new CommandBars();
        internal readonly COMAddIns comAddIns = new COMAddIns();
        internal MsoTriState visible = MsoTriState.msoTrue;
        internal PpAlertLevel alerts = PpAlertLevel.ppAlertsAll;
        internal int untitled, hwnd = 0x10000;
        internal EApplication_WindowActivateEventHandler windowActivate;
        internal EApplication_WindowSelectionChangeEventHandler selectionChange;
        internal EApplication_PresentationCloseEventHandler presentationClose;

        internal void Activate(DocumentWindow w)
        {
            active = w;
            Raise(windowActivate, w.pres, w);
        }
        internal void SelectionChanged(DocumentWindow w) => Raise(selectionChange, w.Selection);

        /// <summary>Calls each handler of an event. As in PowerPoint, a handler that fails stops neither
        /// the others nor the call that raised the event; its error is reported on the console.</summary>
        internal static void Raise(Delegate handlers, params object[] args)
        {
            if (handlers == null) return;
            foreach (var handler in handlers.GetInvocationList())
            {
                try { handler.DynamicInvoke(args); }
                catch (System.Reflection.TargetInvocationException e)
                {
                    Console.WriteLine("add-in error: " + e.InnerException.GetType().FullName + ": " + e.InnerException.Message);
                }
            }
        }
    }

    public class Application
    {
        private AppState S => AppState.Current;

        public Presentations Presentations => new Presentations();
        public Presentation ActivePresentation => (S.active ?? throw PowerPointError.Invalid("Application.ActivePresentation")).pres;
        public DocumentWindow ActiveWindow => S.active ?? throw PowerPointError.Invalid("Application.ActiveWindow");
        public DocumentWindows Windows => new DocumentWindows(S.windows);
        /// <summary>
        /// Any value is stored here. PowerPoint itself raises an error when a program sets Visible
        /// to msoFalse, because its application window may not be hidden.
        /// </summary>
        public MsoTriState Visible { get => S.visible; set => S.visible = value; }
        public PpAlertLevel DisplayAlerts { get => S.alerts; set => S.alerts = value; }
        public string Name => "Microsoft PowerPoint";
        /// <summary>
        /// This stub always returns this fixed string. PowerPoint reports the version that is
        /// actually running.
        /// </summary>
        public string Version => "16.0";
        /// <summary>
        /// This is a fixed number and belongs to no real window. PowerPoint gives the handle of its
        /// own main window.
        /// </summary>
        public int HWND => 0x10000;
        public CommandBars CommandBars => S.commandBars;
        public COMAddIns COMAddIns => S.comAddIns;

        /// <summary>Brings PowerPoint to the front; there is no screen here, so nothing changes.</summary>
        public void Activate() { }

        /// <summary>Closes every presentation and ends this PowerPoint; a new Application starts afresh.</summary>
        public void Quit()
        {
            foreach (var p in S.presentations.ToList()) p.Close();
            AppState.Current = new AppState();
        }

        public event EApplication_WindowActivateEventHandler WindowActivate { add => S.windowActivate += value; remove => S.windowActivate -= value; }
        public event EApplication_WindowSelectionChangeEventHandler WindowSelectionChange { add => S.selectionChange += value; remove => S.selectionChange -= value; }
        public event EApplication_PresentationCloseEventHandler PresentationClose { add => S.presentationClose += value; remove => S.presentationClose -= value; }
    }

    public class Presentations : IEnumerable
    {
        private static AppState S => AppState.Current;
        public int Count => S.presentations.Count;
        /// <summary>By position, or by name or full name.</summary>
        public Presentation Item(object Index)
        {
            if (Index is string s && S.presentations.Find(p => string.Equals(p.FullName, s, StringComparison.OrdinalIgnoreCase)) is Presentation byPath) return byPath;
            return PowerPointError.At(S.presentations, Index, p => p.Name);
        }
        [IndexerName("_Default")] public Presentation this[object Index] => Item(Index);
        public IEnumerator GetEnumerator() => S.presentations.ToList().GetEnumerator();

        /// <summary>A new blank presentation, 960 x 540 points, with the Office theme's layouts and no slides.</summary>
        public Presentation Add(MsoTriState WithWindow = MsoTriState.msoTrue)
        {
            var p = new Presentation { name = "Presentation" + (++S.untitled) };
            foreach (var n in new[] { "Title Slide", "Title and Content", "Section Header", "Two Content", "Comparison", "Title Only",
                "Blank", "Content with Caption", "Picture with Caption", "Title and Vertical Text", "Vertical Title and Text" })
                p.layouts.Add(new CustomLayout(p, n));
            return Register(p, WithWindow);
        }

        /// <summary>Reads a .pptx file: slide size, layouts, slides and their shapes.</summary>
        public Presentation Open(string FileName, MsoTriState ReadOnly = MsoTriState.msoFalse, MsoTriState Untitled = MsoTriState.msoFalse, MsoTriState WithWindow = MsoTriState.msoTrue)
        {
            var full = System.IO.Path.GetFullPath(FileName);
            if (!System.IO.File.Exists(full)) throw new COMException("PowerPoint can't open the file " + FileName + ".", unchecked((int)0x80004005));
            var p = PptxReader.Read(full);
            if (Untitled == MsoTriState.msoTrue) p.name = "Presentation" + (++S.untitled);
            else { p.name = System.IO.Path.GetFileName(full); p.path = System.IO.Path.GetDirectoryName(full); }
            p.readOnly = ReadOnly == MsoTriState.msoTrue ? MsoTriState.msoTrue : MsoTriState.msoFalse;
            return Register(p, WithWindow);
        }

        private static Presentation Register(Presentation p, MsoTriState withWindow)
        {
            S.presentations.Add(p);
            if (withWindow != MsoTriState.msoFalse) p.NewWindow();
            return p;
        }
    }

    public class Presentation
    {
        internal string name = "", path = "";
        internal MsoTriState readOnly = MsoTriState.msoFalse;
        internal readonly List<Slide> slides = new List<Slide>();
        internal readonly List<CustomLayout> layouts = new List<CustomLayout>();
        internal readonly List<Guide> guides = new List<Guide>();
        internal float slideWidth = 960, slideHeight = 540;
        internal int nextSlideId = 256;
        internal Presentation() { }

        public string Name => name;
        public string Path => path;
        public string FullName => path.Length == 0 ? name : System.IO.Path.Combine(path, name);
        public MsoTriState ReadOnly => readOnly;
        public Slides Slides => new Slides(this);
        public Master SlideMaster => new Master(this);
        public PageSetup PageSetup => new PageSetup(this);
        public Guides Guides => new Guides(this);
        public DocumentWindows Windows => new DocumentWindows(AppState.Current.windows.Where(w => w.pres == this).ToList());

        public DocumentWindow NewWindow()
        {
            var w = new DocumentWindow(this, AppState.Current.hwnd += 0x10);
            AppState.Current.windows.Add(w);
            AppState.Current.Activate(w);
            return w;
        }

        /// <summary>Raises PresentationClose while the presentation and its windows still stand, then
        /// closes them; another open window becomes the active one.</summary>
        public void Close()
        {
            var s = AppState.Current;
            if (!s.presentations.Contains(this)) throw PowerPointError.Invalid("Presentation.Close");
            AppState.Raise(s.presentationClose, this);
            bool wasActive = s.active != null && s.active.pres == this;
            s.windows.RemoveAll(w => w.pres == this);
            s.presentations.Remove(this);
            if (wasActive)
            {
                s.active = null;
                if (s.windows.Count > 0) s.Activate(s.windows[s.windows.Count - 1]);
            }
        }

        internal void SlidesChanged()
        {
            foreach (var w in AppState.Current.windows.Where(w => w.pres == this)) w.SlidesChanged();
        }
    }

    public class DocumentWindows : IEnumerable
    {
        private readonly List<DocumentWindow> list;
        internal DocumentWindows(List<DocumentWindow> list) { this.list = list; }
        public int Count => list.Count;
        public DocumentWindow Item(int Index) => PowerPointError.At(list, Index, w => null);
        [IndexerName("_Default")] public DocumentWindow this[int Index] => Item(Index);
        public IEnumerator GetEnumerator() => list.ToList().GetEnumerator();
    }

    /// <summary>A window in normal view: the slide it shows and what is selected in it.</summary>
    public class DocumentWindow
    {
        internal readonly Presentation pres;
        internal readonly int hwnd;
        internal Slide current;
        internal PpSelectionType selType = PpSelectionType.ppSelectionNone;
        internal List<Slide> selSlides = new List<Slide>();
        internal List<Shape> selShapes = new List<Shape>();
        internal TextRange selText;
        private readonly Selection selection;

        internal DocumentWindow(Presentation p, int hwnd)
        {
            pres = p; this.hwnd = hwnd; selection = new Selection(this);
            current = p.slides.FirstOrDefault();
        }

        public Presentation Presentation => pres;
        public Selection Selection => selection;
        public View View => new View(this);
        public int HWND => hwnd;

        public void Activate()
        {
            if (!AppState.Current.windows.Contains(this)) throw PowerPointError.Invalid("DocumentWindow.Activate");
            AppState.Current.Activate(this);
        }

        internal void SetSelection(PpSelectionType type, List<Slide> slides, List<Shape> shapes, TextRange text)
        {
            selType = type; selSlides = slides ?? new List<Slide>(); selShapes = shapes ?? new List<Shape>(); selText = text;
            AppState.Current.SelectionChanged(this);
        }

        internal void GoTo(Slide s)
        {
            current = s;
            SetSelection(PpSelectionType.ppSelectionNone, null, null, null);
        }

        /// <summary>Keeps the view and selection valid after slides or shapes were added or removed.</summary>
        internal void SlidesChanged()
        {
            bool changed = false;
            if (current == null || !pres.slides.Contains(current))
            {
                int i = current == null ? 0 : Math.Max(0, Math.Min(current.lastIndex, pres.slides.Count) - 1);
                current = pres.slides.Count > 0 ? pres.slides[Math.Min(i, pres.slides.Count - 1)] : null;
                changed = selType != PpSelectionType.ppSelectionNone;
                selType = PpSelectionType.ppSelectionNone;
            }
            if (selSlides.RemoveAll(s => !pres.slides.Contains(s)) > 0) changed = true;
            if (selShapes.RemoveAll(s => !s.Alive) > 0) changed = true;
            if (selText != null && !selText.owner.Alive) { selText = null; changed = true; }
            if ((selType == PpSelectionType.ppSelectionSlides && selSlides.Count == 0)
                || (selType == PpSelectionType.ppSelectionShapes && selShapes.Count == 0)
                || (selType == PpSelectionType.ppSelectionText && selText == null))
                selType = PpSelectionType.ppSelectionNone;
            if (changed) AppState.Current.SelectionChanged(this);
        }
    }

    public class View
    {
        private readonly DocumentWindow w;
        internal View(DocumentWindow w) { this.w = w; }

        /// <summary>The slide shown (PowerPoint types it as a variant).</summary>
        public dynamic Slide
        {
            get => w.current ?? throw PowerPointError.Invalid("View.Slide");
            set => GotoSlide(((Slide)value).SlideIndex);
        }

        public void GotoSlide(int Index) => w.GoTo(PowerPointError.At(w.pres.slides, Index, s => s.name));
    }

    /// <summary>The live selection of a window, as PowerPoint reports it.</summary>
    public class Selection
    {
        private readonly DocumentWindow w;
        internal Selection(DocumentWindow w) { this.w = w; }

        public PpSelectionType Type => w.selType;

        /// <summary>The selected shapes (the groups, when shapes inside a group are selected); raises
        /// PowerPoint's error when no shape is selected.</summary>
        public ShapeRange ShapeRange
        {
            get
            {
                if (w.selType == PpSelectionType.ppSelectionShapes)
                    return new ShapeRange(w.selShapes.Select(s => s.Root).Distinct().ToList());
                if (w.selType == PpSelectionType.ppSelectionText) return new ShapeRange(new List<Shape> { w.selText.owner.Root });
                throw PowerPointError.Invalid("Selection.ShapeRange : Nothing appropriate is currently selected");
            }
        }

        public bool HasChildShapeRange => w.selType == PpSelectionType.ppSelectionShapes && w.selShapes.Any(s => s.parent != null);

        public ShapeRange ChildShapeRange
        {
            get
            {
                if (!HasChildShapeRange) throw PowerPointError.Invalid("Selection.ChildShapeRange");
                return new ShapeRange(w.selShapes.ToList());
            }
        }

        public SlideRange SlideRange
        {
            get
            {
                if (w.selType == PpSelectionType.ppSelectionSlides) return new SlideRange(w.selSlides.ToList());
                if (w.current == null) throw PowerPointError.Invalid("Selection.SlideRange");
                return new SlideRange(new List<Slide> { w.current });
            }
        }

        /// <summary>The selected text, or all the text of a single selected shape.</summary>
        public TextRange TextRange
        {
            get
            {
                if (w.selType == PpSelectionType.ppSelectionText) return w.selText;
                if (w.selType == PpSelectionType.ppSelectionShapes && w.selShapes.Count == 1 && w.selShapes[0].text != null)
                    return w.selShapes[0].TextFrame.TextRange;
                throw PowerPointError.Invalid("Selection.TextRange");
            }
        }

        public TextRange2 TextRange2 => new TextRange2(TextRange);

        public void Unselect() => w.SetSelection(PpSelectionType.ppSelectionNone, null, null, null);
    }

    public class Slides : IEnumerable
    {
        private readonly Presentation p;
        internal Slides(Presentation p) { this.p = p; }
        public int Count => p.slides.Count;
        public Slide Item(object Index) => PowerPointError.At(p.slides, Index, s => s.name);
        [IndexerName("_Default")] public Slide this[object Index] => Item(Index);
        public IEnumerator GetEnumerator() => p.slides.ToList().GetEnumerator();
        public SlideRange Range(object Index = null) => new SlideRange(PowerPointError.Pick(p.slides, Index, s => s.name));

        public Slide AddSlide(int Index, CustomLayout pCustomLayout)
        {
            var s = new Slide(p, pCustomLayout);
            Insert(Index, new[] { s });
            return s;
        }

        /// <summary>Pastes the slides on the clipboard before slide Index (at the end when omitted).</summary>
        public SlideRange Paste(int Index = -1)
        {
            if (!(Clipboard.content is List<Slide> copied)) throw PowerPointError.Invalid("Slides.Paste : Clipboard is empty or contains data which may not be pasted here");
            var added = copied.Select(c => c.CloneInto(p)).ToList();
            Insert(Index == -1 ? p.slides.Count + 1 : Index, added);
            return new SlideRange(added);
        }

        /// <summary>Inserts slides SlideStart..SlideEnd of a .pptx file after slide Index; returns how many.</summary>
        public int InsertFromFile(string FileName, int Index, int SlideStart = 1, int SlideEnd = -1)
        {
            var src = PptxReader.Read(System.IO.Path.GetFullPath(FileName));
            if (SlideEnd == -1) SlideEnd = src.slides.Count;
            var added = src.slides.Skip(SlideStart - 1).Take(SlideEnd - SlideStart + 1).Select(s => s.CloneInto(p)).ToList();
            Insert(Index + 1, added);
            return added.Count;
        }

        private void Insert(int index, IEnumerable<Slide> added)
        {
            if (index < 1 || index > p.slides.Count + 1) throw PowerPointError.Range(index);
            p.slides.InsertRange(index - 1, added);
            p.SlidesChanged();
        }
    }

    public class SlideRange : IEnumerable
    {
        private readonly List<Slide> list;
        internal SlideRange(List<Slide> list) { this.list = list; }
        public int Count => list.Count;
        public Slide Item(object Index) => PowerPointError.At(list, Index, s => s.name);
        [IndexerName("_Default")] public Slide this[object Index] => Item(Index);
        public IEnumerator GetEnumerator() => list.GetEnumerator();
        private Slide One => list.Count == 1 ? list[0] : throw PowerPointError.Invalid("SlideRange : This member can only be accessed for a single slide");
        public Shapes Shapes => One.Shapes;

        public void Select()
        {
            if (list.Count == 0) throw PowerPointError.Invalid("SlideRange.Select");
            var w = list[0].ActiveWindowOf("SlideRange.Select");
            w.current = list[0];
            w.SetSelection(PpSelectionType.ppSelectionSlides, list.ToList(), null, null);
        }
    }

    public class Slide
    {
        internal readonly Presentation pres;
        internal CustomLayout layout;
        internal readonly List<Shape> shapes = new List<Shape>();
        internal string name;
        internal readonly int id;
        internal bool hidden;
        internal int nextShapeId = 2, lastIndex;

        internal Slide(Presentation p, CustomLayout layout)
        {
            pres = p; this.layout = layout; id = p.nextSlideId++; name = "Slide" + id;
        }

        public int SlideIndex => lastIndex = pres.slides.IndexOf(this) + 1;
        public int SlideID => id;
        public string Name { get => name; set => name = value; }
        public Shapes Shapes => new Shapes(this);
        public CustomLayout CustomLayout { get => layout; set => layout = value; }
        public SlideShowTransition SlideShowTransition => new SlideShowTransition(this);

        public void Select()
        {
            var w = ActiveWindowOf("Slide.Select");
            w.current = this;
            w.SetSelection(PpSelectionType.ppSelectionSlides, new List<Slide> { this }, null, null);
        }

        public void Delete()
        {
            lastIndex = SlideIndex;
            pres.slides.Remove(this);
            pres.SlidesChanged();
        }

        public void Copy() => Clipboard.content = new List<Slide> { CloneInto(null) };

        public SlideRange Duplicate()
        {
            var copy = CloneInto(pres);
            pres.slides.Insert(SlideIndex, copy);
            pres.SlidesChanged();
            return new SlideRange(new List<Slide> { copy });
        }

        internal DocumentWindow ActiveWindowOf(string what)
        {
            var w = AppState.Current.active;
            if (w == null || w.pres != pres || !pres.slides.Contains(this)) throw PowerPointError.Invalid(what + " : This view does not accept selection");
            return w;
        }

        /// <summary>A copy of this slide for presentation p (detached for the clipboard when p is null);
        /// its layout is the one of the same name in p, else p's first.</summary>
        internal Slide CloneInto(Presentation p)
        {
            var target = p ?? new Presentation();
            CustomLayout lay = layout;
            if (p != null && (lay == null || lay.pres != p))
                lay = p.layouts.FirstOrDefault(l => l.name == layout?.name) ?? p.layouts.FirstOrDefault();
            var s = new Slide(target, lay) { hidden = hidden };
            if (p == null) s.name = name;
            foreach (var sh in shapes) s.Attach(sh.Clone(), null, keepName: true);
            return s;
        }

        /// <summary>Puts a detached shape on this slide (into group g when given), giving it and its
        /// members fresh ids, and a fresh name where keepName is off or the name is taken.</summary>
        internal Shape Attach(Shape sh, Shape g, bool keepName)
        {
            foreach (var x in sh.Tree())
            {
                x.slide = this; x.id = nextShapeId++;
                if (!keepName || x.name == null || AllShapes().Any(o => o != x && o.name == x.name)) x.name = x.BaseName + " " + (x.id - 1);
            }
            sh.parent = g;
            (g == null ? shapes : g.items).Add(sh);
            return sh;
        }

        internal IEnumerable<Shape> AllShapes() => shapes.SelectMany(s => s.Tree());
    }

    public class SlideShowTransition
    {
        private readonly Slide s;
        internal SlideShowTransition(Slide s) { this.s = s; }
        public MsoTriState Hidden { get => s.hidden ? MsoTriState.msoTrue : MsoTriState.msoFalse; set => s.hidden = value != MsoTriState.msoFalse; }
    }

    public class Master
    {
        private readonly Presentation p;
        internal Master(Presentation p) { this.p = p; }
        public CustomLayouts CustomLayouts => new CustomLayouts(p);
    }

    public class CustomLayouts : IEnumerable
    {
        private readonly Presentation p;
        internal CustomLayouts(Presentation p) { this.p = p; }
        public int Count => p.layouts.Count;
        public CustomLayout Item(object Index) => PowerPointError.At(p.layouts, Index, l => l.name);
        [IndexerName("_Default")] public CustomLayout this[object Index] => Item(Index);
        public IEnumerator GetEnumerator() => p.layouts.ToList().GetEnumerator();
    }

    public class CustomLayout
    {
        internal readonly Presentation pres;
        internal string name;
        internal CustomLayout(Presentation p, string name) { pres = p; this.name = name; }
        public string Name { get => name; set => name = value; }

        /// <summary>Deletes the layout; PowerPoint refuses while a slide uses it.</summary>
        public void Delete()
        {
            if (pres.slides.Any(s => s.layout == this)) throw PowerPointError.Invalid("CustomLayout.Delete : This layout is used by slides");
            pres.layouts.Remove(this);
        }
    }

    public class PageSetup
    {
        private readonly Presentation p;
        internal PageSetup(Presentation p) { this.p = p; }
        public float SlideWidth { get => p.slideWidth; set => p.slideWidth = value; }
        public float SlideHeight { get => p.slideHeight; set => p.slideHeight = value; }
    }

    public class Guides : IEnumerable
    {
        private readonly Presentation p;
        internal Guides(Presentation p) { this.p = p; }
        public int Count => p.guides.Count;
        public Guide Item(int Index) => PowerPointError.At(p.guides, Index, g => null);
        public IEnumerator GetEnumerator() => p.guides.ToList().GetEnumerator();

        public Guide Add(PpGuideOrientation Orientation, float Position)
        {
            var g = new Guide(p, Orientation, Position);
            p.guides.Add(g);
            return g;
        }
    }

    public class Guide
    {
        private readonly Presentation p;
        internal Guide(Presentation p, PpGuideOrientation o, float pos) { this.p = p; Orientation = o; Position = pos; }
        public PpGuideOrientation Orientation { get; }
        public float Position { get; set; }
        public void Delete() { if (!p.guides.Remove(this)) throw PowerPointError.Invalid("Guide.Delete"); }
    }

    /// <summary>The one clipboard: copied shapes or slides, detached from any presentation.</summary>
    internal static class Clipboard
    {
        /// <summary>
        /// This clipboard is held in this process's memory only. PowerPoint copies to the Windows
        /// clipboard, which other programs can read and overwrite between a Copy and a Paste.
        /// </summary>
        internal static object content;
    }
}
