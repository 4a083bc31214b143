// A plain stand-in for PowerPoint's object model, the shape side (namespace
// Microsoft.Office.Interop.PowerPoint): shapes, groups, text with per-character size and colour,
// fill/line/shadow formats, nodes, the shape clipboard and picture export. Only the members this
// project calls, under the names of Microsoft's documentation; it is not Microsoft's code.
// PowerPoint's renderer is not rebuilt: a shape exported or pasted as a picture gives an image of
// the shape's size that holds the shape's own picture where it has one and is blank otherwise.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.PowerPoint
{
    public class Shapes : IEnumerable
    {
        internal readonly Slide slide;
        internal Shapes(Slide slide) { this.slide = slide; }

        public int Count => slide.shapes.Count;
        public Shape Item(object Index) => PowerPointError.At(slide.shapes, Index, s => s.name);
        [IndexerName("_Default")] public Shape this[object Index] => Item(Index);
        public IEnumerator GetEnumerator() => slide.shapes.ToList().GetEnumerator();
        /// <summary>By position among the slide's shapes, or by name; as in PowerPoint, a name also
        /// finds a shape inside a group.</summary>
        public ShapeRange Range(object Index = null)
        {
            bool byName = Index is string || Index is IEnumerable names && names.Cast<object>().All(n => n is string);
            return new ShapeRange(PowerPointError.Pick(byName ? slide.shapes.SelectMany(s => s.Tree()).ToList() : slide.shapes, Index, s => s.name));
        }
        public Placeholders Placeholders => new Placeholders(slide);

        public Shape AddShape(MsoAutoShapeType Type, float Left, float Top, float Width, float Height)
        {
            var s = Shape.Make(MsoShapeType.msoAutoShape, Left, Top, Width, Height);
            s.autoType = Type;
            // These fixed fill and line colours, like the line colour in AddLine, stand in for the
            // theme. PowerPoint takes a new shape's colours from the presentation's theme and its
            // default shape style.
            s.fill = new Fmt { visible = true, rgb = 0xC47244 };
            s.line = new Fmt { visible = true, rgb = 0x8F522F, weight = 1 };
            s.text = new TextBody { defRgb = 0xFFFFFF };
            return Add(s);
        }

        public Shape AddTextbox(MsoTextOrientation Orientation, float Left, float Top, float Width, float Height)
        {
            // Orientation is ignored and the stub keeps no text direction. PowerPoint sets the
            // text box's text orientation from this argument.
            var s = Shape.Make(MsoShapeType.msoTextBox, Left, Top, Width, Height);
            s.text = new TextBody();
            return Add(s);
        }

        public Shape AddLine(float BeginX, float BeginY, float EndX, float EndY)
        {
            var s = Shape.Make(MsoShapeType.msoLine, Math.Min(BeginX, EndX), Math.Min(BeginY, EndY), Math.Abs(EndX - BeginX), Math.Abs(EndY - BeginY));
            s.flipH = EndX < BeginX; s.flipV = EndY < BeginY;
            s.line = new Fmt { visible = true, rgb = 0xC47244, weight = 0.75f };
            return Add(s);
        }

        /// <summary>Inserts a picture file; its size in points comes from the image (pixels at its resolution)
        /// where Width and Height are -1.</summary>
        public Shape AddPicture(string FileName, MsoTriState LinkToFile, MsoTriState SaveWithDocument, float Left, float Top, float Width = -1, float Height = -1)
        {
            if (!File.Exists(FileName)) throw new System.Runtime.InteropServices.COMException("Shapes.AddPicture : The specified file wasn't found.", unchecked((int)0x80070002));
            // SaveWithDocument is ignored here, so any value is accepted. PowerPoint raises an
            // error when both LinkToFile and SaveWithDocument are msoFalse.
            var s = Shape.Picture(File.ReadAllBytes(FileName), LinkToFile == MsoTriState.msoTrue ? MsoShapeType.msoLinkedPicture : MsoShapeType.msoPicture);
            s.left = Left; s.top = Top;
            if (Width < 0 && Height >= 0) Width = s.origW * Height / s.origH;
            if (Height < 0 && Width >= 0) Height = s.origH * Width / s.origW;
            s.width = Width < 0 ? s.origW : Width;
            s.height = Height < 0 ? s.origH : Height;
            return Add(s);
        }

        /// <summary>Pastes the shapes on the clipboard, keeping their names where the slide has none such.</summary>
        public ShapeRange Paste()
        {
            var added = Copied("Shapes.Paste").Select(c => slide.Attach(c.Clone(), null, keepName: true)).ToList();
            slide.pres.SlidesChanged();
            return new ShapeRange(added);
        }

        /// <summary>Pastes the clipboard as pictures (bitmap, GIF, JPG, PNG, metafile), else as the shapes themselves.</summary>
        public ShapeRange PasteSpecial(PpPasteDataType DataType = PpPasteDataType.ppPasteDefault, MsoTriState DisplayAsIcon = MsoTriState.msoFalse,
            string IconFileName = "", int IconIndex = 0, string IconLabel = "", MsoTriState Link = MsoTriState.msoFalse)
        {
            ImageFormat format;
            switch (DataType)
            {
                // Both metafile formats give a PNG picture in this stub, while PowerPoint pastes a
                // metafile picture. DisplayAsIcon, the icon arguments and Link are ignored.
                case PpPasteDataType.ppPastePNG: case PpPasteDataType.ppPasteEnhancedMetafile: case PpPasteDataType.ppPasteMetafilePicture: format = ImageFormat.Png; break;
                case PpPasteDataType.ppPasteJPG: format = ImageFormat.Jpeg; break;
                case PpPasteDataType.ppPasteGIF: format = ImageFormat.Gif; break;
                case PpPasteDataType.ppPasteBitmap: format = ImageFormat.Bmp; break;
                default: return Paste();
            }
            var added = new List<Shape>();
            foreach (var c in Copied("Shapes.PasteSpecial"))
            {
                var p = Shape.Picture(c.Encode(c.Pixels(c.Width), c.Pixels(c.Height), format), MsoShapeType.msoPicture);
                p.left = c.Left; p.top = c.Top; p.width = p.origW = c.Width; p.height = p.origH = c.Height;
                added.Add(slide.Attach(p, null, keepName: false));
            }
            slide.pres.SlidesChanged();
            return new ShapeRange(added);
        }

        private List<Shape> Copied(string what)
        {
            if (Clipboard.content is List<Shape> copied) return copied;
            throw PowerPointError.Invalid(what + " : Clipboard is empty or contains data which may not be pasted here");
        }

        private Shape Add(Shape s)
        {
            slide.Attach(s, null, keepName: false);
            slide.pres.SlidesChanged();
            return s;
        }
    }

    public class Placeholders : IEnumerable
    {
        private readonly Slide slide;
        internal Placeholders(Slide slide) { this.slide = slide; }
        private List<Shape> List => slide.shapes.Where(s => s.type == MsoShapeType.msoPlaceholder).ToList();
        public int Count => List.Count;
        public Shape Item(int Index) => PowerPointError.At(List, Index, s => s.name);
        [IndexerName("_Default")] public Shape this[int Index] => Item(Index);
        public IEnumerator GetEnumerator() => List.GetEnumerator();
    }

    public class GroupShapes : IEnumerable
    {
        private readonly Shape group;
        internal GroupShapes(Shape group) { this.group = group; }
        public int Count => group.items.Count;
        public Shape Item(object Index) => PowerPointError.At(group.items, Index, s => s.name);
        [IndexerName("_Default")] public Shape this[object Index] => Item(Index);
        public IEnumerator GetEnumerator() => group.items.ToList().GetEnumerator();
    }

    public class ShapeRange : IEnumerable
    {
        internal readonly List<Shape> list;
        internal ShapeRange(List<Shape> list) { this.list = list; }

        public int Count => list.Count;
        public Shape Item(object Index) => PowerPointError.At(list, Index, s => s.name);
        [IndexerName("_Default")] public Shape this[object Index] => Item(Index);
        public IEnumerator GetEnumerator() => list.ToList().GetEnumerator();

        private Shape One => list.Count == 1 ? list[0] : throw PowerPointError.Invalid("ShapeRange : This member can only be accessed for a single shape");
        public int Id => One.Id;
        public MsoTriState HasTextFrame => One.HasTextFrame;
        public TextFrame TextFrame => One.TextFrame;

        // Several shapes are measured and moved as one block: their bounding box.
        public float Left { get => list.Min(s => s.Left); set { float d = value - Left; list.ForEach(s => s.Left += d); } }
        public float Top { get => list.Min(s => s.Top); set { float d = value - Top; list.ForEach(s => s.Top += d); } }
        public float Width => list.Max(s => s.Left + s.Width) - Left;
        public float Height => list.Max(s => s.Top + s.Height) - Top;

        public void Delete() => list.ForEach(s => s.Delete());
        public void Select(MsoTriState Replace = MsoTriState.msoTrue)
        {
            for (int i = 0; i < list.Count; i++) list[i].Select(i == 0 ? Replace : MsoTriState.msoFalse);
        }

        /// <summary>Copies of the shapes, placed just above the last of them and offset by 10 points.</summary>
        public ShapeRange Duplicate()
        {
            var copies = new List<Shape>();
            var after = list.OrderBy(s => s.Container.IndexOf(s)).Last();
            foreach (var s in list)
            {
                var c = s.Clone();
                c.Move(10, 10);
                s.slide.Attach(c, null, keepName: false);
                var container = s.slide.shapes;
                container.Remove(c);
                container.Insert(after.parent == null ? container.IndexOf(after) + 1 + copies.Count : container.Count, c);
                copies.Add(c);
            }
            list[0].slide.pres.SlidesChanged();
            return new ShapeRange(copies);
        }

        /// <summary>Groups top-level shapes of one slide; the group takes the place of the topmost.</summary>
        public Shape Group()
        {
            if (list.Count < 2 || list.Any(s => s.parent != null || s.slide != list[0].slide)) throw PowerPointError.Invalid("ShapeRange.Group");
            var slide = list[0].slide;
            var members = list.OrderBy(s => slide.shapes.IndexOf(s)).ToList();
            int at = slide.shapes.IndexOf(members.Last()) - members.Count + 1;
            var g = new Shape { type = MsoShapeType.msoGroup, slide = slide, id = slide.nextShapeId++ };
            g.name = "Group " + (g.id - 1);
            foreach (var m in members) { slide.shapes.Remove(m); m.parent = g; g.items.Add(m); }
            slide.shapes.Insert(at, g);
            slide.pres.SlidesChanged();
            return g;
        }

        public ShapeRange Ungroup() => new ShapeRange(list.SelectMany(s => s.Ungroup().list).ToList());
    }

    /// <summary>Fill, line or shadow data of one shape.</summary>
    internal class Fmt
    {
        internal bool visible;
        internal int rgb;
        internal float transparency, weight = 0.75f;
        internal MsoFillType type = MsoFillType.msoFillSolid;
        internal MsoGradientColorType grad = MsoGradientColorType.msoGradientColorMixed;
        internal Fmt Copy() => (Fmt)MemberwiseClone();
    }

    /// <summary>One character of a shape's text with its own size and colour.</summary>
    internal struct Ch { internal char c; internal float size; internal int rgb; }

    internal class TextBody
    {
        internal List<Ch> chars = new List<Ch>();
        internal float defSize = 18;
        internal int defRgb;
        internal float[] margins = { 7.2f, 7.2f, 3.6f, 3.6f };
        internal string Text => new string(chars.Select(c => c.c).ToArray());

        internal void Replace(int start, int length, string value)
        {
            Ch like = start < chars.Count ? chars[start] : start > 0 ? chars[start - 1] : new Ch { size = defSize, rgb = defRgb };
            chars.RemoveRange(start, length);
            chars.InsertRange(start, (value ?? "").Select(c => new Ch { c = c, size = like.size, rgb = like.rgb }));
            if (chars.Count == 0) { defSize = like.size; defRgb = like.rgb; }
        }

        internal TextBody Copy()
        {
            var t = (TextBody)MemberwiseClone();
            t.chars = chars.ToList(); t.margins = (float[])margins.Clone();
            return t;
        }
    }

    public class Shape
    {
        internal Slide slide;
        internal Shape parent;
        internal List<Shape> items = new List<Shape>();
        internal MsoShapeType type;
        internal MsoAutoShapeType autoType = MsoAutoShapeType.msoShapeRectangle;
        internal float left, top, width, height, rotation, origW, origH;
        internal bool flipH, flipV, visible = true, lockAspect;
        internal string name;
        internal int id;
        internal TextBody text;
        internal Fmt fill = new Fmt(), line = new Fmt(), shadow = new Fmt();
        internal byte[] image;
        internal List<PointF> nodes;

        internal Shape() { }

        internal static Shape Make(MsoShapeType type, float left, float top, float width, float height)
            => new Shape { type = type, left = left, top = top, width = width, height = height };

        /// <summary>A picture holding the image bytes; its original size is the image's size in points.</summary>
        internal static Shape Picture(byte[] bytes, MsoShapeType type)
        {
            var s = new Shape { type = type, lockAspect = true, image = bytes, origW = 100, origH = 100 };
            try
            {
                using (var img = Image.FromStream(new MemoryStream(bytes)))
                {
                    s.origW = img.Width * 72f / (img.HorizontalResolution > 0 ? img.HorizontalResolution : 96);
                    s.origH = img.Height * 72f / (img.VerticalResolution > 0 ? img.VerticalResolution : 96);
                }
            }
            catch (Exception)
            {
                // Not a bitmap: an SVG graphic is measured from its own width and height.
                s.image = null;
                s.type = MsoShapeType.msoGraphic;
                try
                {
                    var svg = System.Xml.Linq.XElement.Parse(System.Text.Encoding.UTF8.GetString(bytes));
                    Func<string, float?> len = n => float.TryParse(new string(((string)svg.Attribute(n) ?? "").TakeWhile(ch => char.IsDigit(ch) || ch == '.').ToArray()),
                        System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float v) ? v * 0.75f : (float?)null;
                    s.origW = len("width") ?? 100; s.origH = len("height") ?? 100;
                }
                catch (Exception) { }
            }
            s.width = s.origW; s.height = s.origH;
            return s;
        }

        internal Shape Root => parent == null ? this : parent.Root;
        internal List<Shape> Container => parent == null ? slide.shapes : parent.items;
        internal bool Alive => slide != null && slide.pres.slides.Contains(slide) && InTree;
        private bool InTree => parent == null ? slide.shapes.Contains(this) : parent.items.Contains(this) && parent.InTree;
        internal IEnumerable<Shape> Tree() => new[] { this }.Concat(items.SelectMany(i => i.Tree()));
        internal IEnumerable<Shape> Leaves() => type == MsoShapeType.msoGroup ? items.SelectMany(i => i.Leaves()) : new[] { this };

        internal string BaseName
        {
            get
            {
                if (name != null) return System.Text.RegularExpressions.Regex.Replace(name, @"\s+\d+$", "");
                switch (type)
                {
                    case MsoShapeType.msoPicture: case MsoShapeType.msoLinkedPicture: case MsoShapeType.msoGraphic: return "Picture";
                    case MsoShapeType.msoTextBox: return "TextBox";
                    case MsoShapeType.msoLine: return "Straight Connector";
                    case MsoShapeType.msoGroup: return "Group";
                    default: return autoType == MsoAutoShapeType.msoShapeOval ? "Oval" : "Rectangle";
                }
            }
        }

        internal Shape Clone()
        {
            var c = (Shape)MemberwiseClone();
            c.slide = null; c.parent = null; c.id = 0;
            c.fill = fill.Copy(); c.line = line.Copy(); c.shadow = shadow.Copy();
            c.text = text?.Copy();
            c.nodes = nodes?.ToList();
            c.items = items.Select(i => { var k = i.Clone(); k.parent = c; return k; }).ToList();
            return c;
        }

        internal void Move(float dx, float dy)
        {
            if (type == MsoShapeType.msoGroup) items.ForEach(i => i.Move(dx, dy));
            else { left += dx; top += dy; }
        }

        private bool IsGroup => type == MsoShapeType.msoGroup;
        private Exception Invalid(string what) => PowerPointError.Invalid("Shape." + what + " : This member can't be accessed for this shape");

        // A group's box is the box around its members; moving or sizing it moves or scales them.
        public float Left
        {
            get => IsGroup ? items.Min(i => i.Left) : left;
            set { if (IsGroup) Move(value - Left, 0); else left = value; }
        }
        public float Top
        {
            get => IsGroup ? items.Min(i => i.Top) : top;
            set { if (IsGroup) Move(0, value - Top); else top = value; }
        }
        public float Width
        {
            get => IsGroup ? items.Max(i => i.Left + i.Width) - Left : width;
            set
            {
                if (IsGroup) { float x = Left, k = value / Width; items.ForEach(i => { i.Left = x + (i.Left - x) * k; i.Width *= k; }); }
                else { if (lockAspect && width > 0) height *= value / width; width = value; }
            }
        }
        public float Height
        {
            get => IsGroup ? items.Max(i => i.Top + i.Height) - Top : height;
            set
            {
                if (IsGroup) { float y = Top, k = value / Height; items.ForEach(i => { i.Top = y + (i.Top - y) * k; i.Height *= k; }); }
                else { if (lockAspect && height > 0) width *= value / height; height = value; }
            }
        }

        /// <summary>Degrees clockwise, kept in [0, 360).</summary>
        public float Rotation { get => rotation; set => rotation = ((value % 360) + 360) % 360; }
        public MsoTriState HorizontalFlip => flipH ? MsoTriState.msoTrue : MsoTriState.msoFalse;
        public MsoTriState VerticalFlip => flipV ? MsoTriState.msoTrue : MsoTriState.msoFalse;

        /// <summary>Mirrors the shape (a group's members within the group's box); a rotation turns the other way.</summary>
        public void Flip(MsoFlipCmd FlipCmd)
        {
            bool h = FlipCmd == MsoFlipCmd.msoFlipHorizontal;
            if (IsGroup)
            {
                float x = Left, y = Top, w = Width, hh = Height;
                foreach (var i in items)
                {
                    if (h) i.Left = x + w - (i.Left - x) - i.Width; else i.Top = y + hh - (i.Top - y) - i.Height;
                    i.Flip(FlipCmd);
                }
            }
            if (h) flipH = !flipH; else flipV = !flipV;
            Rotation = 360 - rotation;
        }

        public string Name { get => name; set => name = value; }
        public int Id => id;
        public MsoShapeType Type => type;
        public MsoTriState Visible { get => visible ? MsoTriState.msoTrue : MsoTriState.msoFalse; set => visible = value != MsoTriState.msoFalse; }

        public int ZOrderPosition => Container.IndexOf(this) + 1;
        public void ZOrder(MsoZOrderCmd ZOrderCmd)
        {
            var c = Container;
            int i = c.IndexOf(this);
            c.RemoveAt(i);
            switch (ZOrderCmd)
            {
                case MsoZOrderCmd.msoBringToFront: case MsoZOrderCmd.msoBringInFrontOfText: i = c.Count; break;
                case MsoZOrderCmd.msoSendToBack: case MsoZOrderCmd.msoSendBehindText: i = 0; break;
                case MsoZOrderCmd.msoBringForward: i = Math.Min(i + 1, c.Count); break;
                case MsoZOrderCmd.msoSendBackward: i = Math.Max(i - 1, 0); break;
            }
            c.Insert(i, this);
        }

        public GroupShapes GroupItems => IsGroup ? new GroupShapes(this) : throw Invalid("GroupItems");
        public Shape ParentGroup => parent ?? throw Invalid("ParentGroup");

        public ShapeRange Ungroup()
        {
            if (!IsGroup) throw Invalid("Ungroup");
            var c = Container;
            int at = c.IndexOf(this);
            c.RemoveAt(at);
            foreach (var i in items) i.parent = parent;
            c.InsertRange(at, items);
            var members = items.ToList();
            items.Clear();
            slide.pres.SlidesChanged();
            return new ShapeRange(members);
        }

        public MsoTriState HasTextFrame => text != null ? MsoTriState.msoTrue : MsoTriState.msoFalse;
        public TextFrame TextFrame => text != null ? new TextFrame(this) : throw Invalid("TextFrame");
        public TextFrame2 TextFrame2 => text != null ? new TextFrame2(this) : throw Invalid("TextFrame2");
        public FillFormat Fill => new FillFormat(this);
        public LineFormat Line => new LineFormat(this);
        public ShadowFormat Shadow => new ShadowFormat(this);
        public ShapeNodes Nodes => IsGroup || image != null || type == MsoShapeType.msoGraphic ? throw Invalid("Nodes") : new ShapeNodes(this);

        /// <summary>Selects the shape in the active window, which must show its slide.</summary>
        public void Select(MsoTriState Replace = MsoTriState.msoTrue)
        {
            var w = AppState.Current.active;
            if (w == null || !Alive || w.current != slide) throw PowerPointError.Invalid("Shape.Select : To select a shape, its view must be active");
            var list = new List<Shape>();
            if (Replace == MsoTriState.msoFalse && w.selType == PpSelectionType.ppSelectionShapes && w.selShapes.All(s => s.parent == parent))
                list.AddRange(w.selShapes);
            if (!list.Contains(this)) list.Add(this);
            w.SetSelection(PpSelectionType.ppSelectionShapes, null, list, null);
        }

        /// <summary>Removes the shape; a group left with one member gives way to that member.</summary>
        public void Delete()
        {
            var c = Container;
            c.Remove(this);
            var g = parent;
            if (g != null && g.items.Count < 2)
            {
                var gc = g.Container;
                int at = gc.IndexOf(g);
                gc.RemoveAt(at);
                foreach (var i in g.items) { i.parent = g.parent; gc.Insert(at, i); }
                g.items.Clear();
            }
            slide.pres.SlidesChanged();
        }

        public void Copy() => Clipboard.content = new List<Shape> { Clone() };
        public ShapeRange Duplicate() => new ShapeRange(new List<Shape> { this }).Duplicate();

        /// <summary>Scales the height (and the width, where the aspect ratio is locked) relative to the
        /// picture's original size or to the current one, keeping the top-left, the middle or the bottom-right.</summary>
        public void ScaleHeight(float Factor, MsoTriState RelativeToOriginalSize, MsoScaleFrom fScale = MsoScaleFrom.msoScaleFromTopLeft)
        {
            bool rel = RelativeToOriginalSize != MsoTriState.msoFalse;
            if (rel && image == null && type != MsoShapeType.msoGraphic) throw Invalid("ScaleHeight : RelativeToOriginalSize is only for pictures");
            float w = Width, h = Height;
            float nw = lockAspect ? (rel ? origW : w) * Factor : w;
            float nh = (rel ? origH : h) * Factor;
            float k = fScale == MsoScaleFrom.msoScaleFromMiddle ? 0.5f : fScale == MsoScaleFrom.msoScaleFromBottomRight ? 1 : 0;
            bool locked = lockAspect;
            lockAspect = false;
            Width = nw; Height = nh;
            lockAspect = locked;
            Left -= (nw - w) * k; Top -= (nh - h) * k;
        }

        /// <summary>Writes an image of the shape (ScaleWidth x ScaleHeight pixels when given, else its size at 96 dpi).</summary>
        public void Export(string PathName, PpShapeFormat Filter, int ScaleWidth = 0, int ScaleHeight = 0, PpExportMode ExportMode = PpExportMode.ppRelativeToSlide)
        {
            var format = Filter == PpShapeFormat.ppShapeFormatJPG ? ImageFormat.Jpeg : Filter == PpShapeFormat.ppShapeFormatGIF ? ImageFormat.Gif
                : Filter == PpShapeFormat.ppShapeFormatBMP ? ImageFormat.Bmp : ImageFormat.Png;
            File.WriteAllBytes(PathName, Encode(ScaleWidth > 0 ? ScaleWidth : Pixels(Width), ScaleHeight > 0 ? ScaleHeight : Pixels(Height), format));
        }

        internal int Pixels(float points) => Math.Max(1, (int)Math.Round(points * 96 / 72));

        internal byte[] Encode(int pw, int ph, ImageFormat format)
        {
            bool opaque = format.Guid != ImageFormat.Png.Guid && format.Guid != ImageFormat.Gif.Guid;
            using (var bmp = new Bitmap(pw, ph, PixelFormat.Format32bppArgb))
            using (var ms = new MemoryStream())
            {
                using (var g = Graphics.FromImage(bmp))
                {
                    g.Clear(opaque ? Color.White : Color.Transparent);
                    if (image != null)
                        using (var img = Image.FromStream(new MemoryStream(image))) g.DrawImage(img, 0, 0, pw, ph);
                }
                bmp.Save(ms, format);
                return ms.ToArray();
            }
        }

        /// <summary>A value shared by every (leaf) shape, or mixed.</summary>
        internal T Agg<T>(Func<Shape, T> get, T mixed)
        {
            var values = Leaves().Select(get).Distinct().ToList();
            return values.Count == 1 ? values[0] : mixed;
        }
        internal void Each(Action<Shape> set) { foreach (var s in Leaves()) set(s); }
        internal static MsoTriState Tri(bool b) => b ? MsoTriState.msoTrue : MsoTriState.msoFalse;
    }

    /// <summary>Late binding (dynamic) sees these objects as PowerPoint's IDispatch shows them:
    /// enumerations travel as their numbers.</summary>
    internal sealed class DispatchMeta : DynamicMetaObject
    {
        internal DispatchMeta(Expression e, object value) : base(e, BindingRestrictions.Empty, value) { }
        private PropertyInfo Find(string name) => LimitType.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
        private BindingRestrictions Same => BindingRestrictions.GetTypeRestriction(Expression, LimitType);

        public override DynamicMetaObject BindGetMember(GetMemberBinder binder)
        {
            var p = Find(binder.Name);
            if (p == null) return binder.FallbackGetMember(this);
            Expression v = Expression.Property(Expression.Convert(Expression, LimitType), p);
            if (p.PropertyType.IsEnum) v = Expression.Convert(v, typeof(int));
            return new DynamicMetaObject(Expression.Convert(v, typeof(object)), Same);
        }

        public override DynamicMetaObject BindSetMember(SetMemberBinder binder, DynamicMetaObject value)
        {
            var p = Find(binder.Name);
            if (p == null || !p.CanWrite) return binder.FallbackSetMember(this, value);
            var set = typeof(DispatchMeta).GetMethod(nameof(Set), BindingFlags.NonPublic | BindingFlags.Static);
            return new DynamicMetaObject(Expression.Call(set, Expression.Convert(Expression, typeof(object)), Expression.Constant(p),
                Expression.Convert(value.Expression, typeof(object))), Same);
        }

        private static object Set(object target, PropertyInfo p, object value)
        {
            p.SetValue(target, p.PropertyType.IsEnum ? Enum.ToObject(p.PropertyType, Convert.ToInt32(value)) : Convert.ChangeType(value, p.PropertyType));
            return value;
        }
    }

    public class ColorFormat : IDynamicMetaObjectProvider
    {
        private readonly Func<int> get;
        private readonly Action<int> set;
        internal ColorFormat(Func<int> get, Action<int> set) { this.get = get; this.set = set; }
        /// <summary>The colour as an OLE value (red + green * 256 + blue * 65536); -2 where mixed.</summary>
        public int RGB { get => get(); set => set(value); }
        DynamicMetaObject IDynamicMetaObjectProvider.GetMetaObject(Expression parameter) => new DispatchMeta(parameter, this);
    }

    public class FillFormat : IDynamicMetaObjectProvider
    {
        private readonly Shape s;
        internal FillFormat(Shape s) { this.s = s; }
        public MsoTriState Visible { get => s.Agg(x => Shape.Tri(x.fill.visible), MsoTriState.msoTriStateMixed); set => s.Each(x => x.fill.visible = value != MsoTriState.msoFalse); }
        public ColorFormat ForeColor => new ColorFormat(() => s.Agg(x => x.fill.rgb, -2), v => s.Each(x => { x.fill.rgb = v; x.fill.visible = true; }));
        public MsoFillType Type => s.Agg(x => x.fill.type, MsoFillType.msoFillMixed);
        public MsoGradientColorType GradientColorType => s.Agg(x => x.fill.grad, MsoGradientColorType.msoGradientColorMixed);
        public float Transparency { get => s.Agg(x => x.fill.transparency, -2); set => s.Each(x => x.fill.transparency = value); }
        DynamicMetaObject IDynamicMetaObjectProvider.GetMetaObject(Expression parameter) => new DispatchMeta(parameter, this);
    }

    public class LineFormat : IDynamicMetaObjectProvider
    {
        private readonly Shape s;
        internal LineFormat(Shape s) { this.s = s; }
        public MsoTriState Visible { get => s.Agg(x => Shape.Tri(x.line.visible), MsoTriState.msoTriStateMixed); set => s.Each(x => x.line.visible = value != MsoTriState.msoFalse); }
        public ColorFormat ForeColor => new ColorFormat(() => s.Agg(x => x.line.rgb, -2), v => s.Each(x => { x.line.rgb = v; x.line.visible = true; }));
        public float Weight { get => s.Agg(x => x.line.weight, -2); set => s.Each(x => x.line.weight = value); }
        public float Transparency { get => s.Agg(x => x.line.transparency, -2); set => s.Each(x => x.line.transparency = value); }
        DynamicMetaObject IDynamicMetaObjectProvider.GetMetaObject(Expression parameter) => new DispatchMeta(parameter, this);
    }

    public class ShadowFormat : IDynamicMetaObjectProvider
    {
        private readonly Shape s;
        internal ShadowFormat(Shape s) { this.s = s; }
        public MsoTriState Visible { get => s.Agg(x => Shape.Tri(x.shadow.visible), MsoTriState.msoTriStateMixed); set => s.Each(x => x.shadow.visible = value != MsoTriState.msoFalse); }
        public ColorFormat ForeColor => new ColorFormat(() => s.Agg(x => x.shadow.rgb, -2), v => s.Each(x => x.shadow.rgb = v));
        public float Transparency { get => s.Agg(x => x.shadow.transparency, -2); set => s.Each(x => x.shadow.transparency = value); }
        DynamicMetaObject IDynamicMetaObjectProvider.GetMetaObject(Expression parameter) => new DispatchMeta(parameter, this);
    }

    public class TextFrame
    {
        private readonly Shape s;
        internal TextFrame(Shape s) { this.s = s; }
        public MsoTriState HasText => Shape.Tri(s.text.chars.Count > 0);
        public TextRange TextRange => new TextRange(s, 0, s.text.chars.Count);
        public void DeleteText() => s.text.Replace(0, s.text.chars.Count, "");
    }

    public class TextFrame2
    {
        private readonly Shape s;
        internal TextFrame2(Shape s) { this.s = s; }
        public MsoTriState HasText => Shape.Tri(s.text.chars.Count > 0);
        public TextRange2 TextRange => new TextRange2(new TextFrame(s).TextRange);
        public void DeleteText() => new TextFrame(s).DeleteText();
        public float MarginLeft { get => s.text.margins[0]; set => s.text.margins[0] = value; }
        public float MarginRight { get => s.text.margins[1]; set => s.text.margins[1] = value; }
        public float MarginTop { get => s.text.margins[2]; set => s.text.margins[2] = value; }
        public float MarginBottom { get => s.text.margins[3]; set => s.text.margins[3] = value; }
    }

    /// <summary>A run of a shape's text (paragraphs end with "\r").</summary>
    public class TextRange
    {
        internal readonly Shape owner;
        private int start, length;
        internal TextRange(Shape owner, int start, int length) { this.owner = owner; this.start = start; this.length = length; }

        private List<Ch> Chars
        {
            get
            {
                var all = owner.text.chars;
                start = Math.Min(start, all.Count); length = Math.Min(length, all.Count - start);
                return all.GetRange(start, length);
            }
        }

        public string Text
        {
            get => new string(Chars.Select(c => c.c).ToArray());
            set { var n = Chars.Count; owner.text.Replace(start, n, value); length = (value ?? "").Length; }
        }
        public int Length => Chars.Count;
        public Font Font => new Font(this);

        /// <summary>Characters counted from 1 within this range; Start alone gives one character,
        /// neither gives the whole range.</summary>
        public TextRange Characters(int Start = -1, int Length = -1)
        {
            int n = this.Length;
            if (Start == -1 && Length == -1) return new TextRange(owner, start, n);
            int s = Start == -1 ? 1 : Math.Max(1, Math.Min(Start, Math.Max(n, 1)));
            int l = Length == -1 ? 1 : Length;
            return new TextRange(owner, start + s - 1, Math.Max(0, Math.Min(l, n - s + 1)));
        }

        /// <summary>Selects this text in the active window, which must show its slide.</summary>
        public void Select()
        {
            var w = AppState.Current.active;
            if (w == null || !owner.Alive || w.current != owner.slide) throw PowerPointError.Invalid("TextRange.Select : This view does not accept selection");
            w.SetSelection(PpSelectionType.ppSelectionText, null, null, this);
        }

        internal T Agg<T>(Func<Ch, T> get, T empty, T mixed)
        {
            var values = Chars.Select(get).Distinct().ToList();
            return values.Count == 0 ? empty : values.Count == 1 ? values[0] : mixed;
        }
        internal void Each(Func<Ch, Ch> set, Action<TextBody> whenEmpty)
        {
            var all = owner.text.chars;
            int n = Chars.Count;
            for (int i = start; i < start + n; i++) all[i] = set(all[i]);
            if (n == 0 || all.Count == n) whenEmpty(owner.text);
        }
    }

    public class Font
    {
        private readonly TextRange r;
        internal Font(TextRange r) { this.r = r; }
        /// <summary>The size in points; -2 where the characters differ.</summary>
        public float Size
        {
            get => r.Agg(c => c.size, r.owner.text.defSize, -2);
            set => r.Each(c => { c.size = value; return c; }, t => t.defSize = value);
        }
        public ColorFormat Color => new ColorFormat(() => r.Agg(c => c.rgb, r.owner.text.defRgb, -2),
            v => r.Each(c => { c.rgb = v; return c; }, t => t.defRgb = v));
    }

    /// <summary>The nodes of a freeform (an autoshape's outline until a node is edited, which makes it a freeform).</summary>
    public class ShapeNodes : IEnumerable
    {
        private readonly Shape s;
        internal ShapeNodes(Shape s) { this.s = s; }

        private List<PointF> List
        {
            get
            {
                if (s.nodes != null) return s.nodes;
                if (s.type == MsoShapeType.msoLine)
                    return s.nodes = new List<PointF> { new PointF(s.flipH ? 1 : 0, s.flipV ? 1 : 0), new PointF(s.flipH ? 0 : 1, s.flipV ? 0 : 1) };
                if (s.autoType == MsoAutoShapeType.msoShapeOval)
                    return s.nodes = new List<PointF> { new PointF(.5f, 0), new PointF(1, .5f), new PointF(.5f, 1), new PointF(0, .5f), new PointF(.5f, 0) };
                // This stub gives only the box's corners, or an oval's four touching points.
                // PowerPoint returns the nodes of the shape's real outline, curve control points
                // included, so Count and the positions differ from it.
                return s.nodes = new List<PointF> { new PointF(0, 0), new PointF(1, 0), new PointF(1, 1), new PointF(0, 1), new PointF(0, 0) };
            }
        }

        public int Count => List.Count;
        public ShapeNode Item(object Index) { int i = Convert.ToInt32(Index); PowerPointError.At(List, i, p => null); return new ShapeNode(s, i - 1); }
        [IndexerName("_Default")] public ShapeNode this[object Index] => Item(Index);
        public IEnumerator GetEnumerator() => Enumerable.Range(1, Count).Select(i => Item(i)).ToList().GetEnumerator();

        public void Insert(int Index, MsoSegmentType SegmentType, MsoEditingType EditingType, float X1, float Y1, float X2 = 0, float Y2 = 0, float X3 = 0, float Y3 = 0)
        {
            var list = List;
            if (Index < 0 || Index > list.Count) throw PowerPointError.Range(Index);
            // Only X1 and Y1 are kept, stored as a fraction of the shape's box. SegmentType,
            // EditingType and the control points X2 to Y3 are ignored here, while PowerPoint uses
            // them to build curved segments.
            list.Insert(Index, new PointF(s.width > 0 ? (X1 - s.left) / s.width : 0, s.height > 0 ? (Y1 - s.top) / s.height : 0));
            Edited();
        }

        public void Delete(int Index)
        {
            var list = List;
            PowerPointError.At(list, Index, p => null);
            list.RemoveAt(Index - 1);
            Edited();
        }

        private void Edited() { if (s.type == MsoShapeType.msoAutoShape) s.type = MsoShapeType.msoFreeform; }
    }

    public class ShapeNode
    {
        private readonly Shape s;
        private readonly int i;
        internal ShapeNode(Shape s, int i) { this.s = s; this.i = i; }

        /// <summary>The node's position in points on the slide, as PowerPoint's variant array (1, 1) = x, (1, 2) = y.</summary>
        public dynamic Points
        {
            get
            {
                var p = s.nodes[i];
                var a = Array.CreateInstance(typeof(float), new[] { 1, 2 }, new[] { 1, 1 });
                a.SetValue(s.left + p.X * s.width, 1, 1);
                a.SetValue(s.top + p.Y * s.height, 1, 2);
                return a;
            }
        }
    }
}
