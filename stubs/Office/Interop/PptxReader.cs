// Part of the plain stand-in for PowerPoint's object model (not Microsoft's code): reads a .pptx
// file through DocumentFormat.OpenXml into the stand-in's presentation: slide size, the first
// master's layouts, slides (hidden flag, layout) and their shapes with position, size, rotation,
// flips, text (per-run size and colour), fill, line, shadow and picture bytes. EMU / 12700 = points.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using Microsoft.Office.Core;
using A = DocumentFormat.OpenXml.Drawing;
using P = DocumentFormat.OpenXml.Presentation;

namespace Microsoft.Office.Interop.PowerPoint
{
    internal static class PptxReader
    {
        private const float Emu = 12700f;
        /// <summary>
        /// A fill taken from the shape's style always gets this fixed colour in this stub.
        /// PowerPoint gives the colour that the style names in the presentation's theme.
        /// </summary>
        private const int Accent1 = 0xC47244;

        /// <summary>Maps EMU coordinates of a (possibly grouped) shape tree to the slide: x → ax + bx·x.</summary>
        private struct Map
        {
            internal double ax, bx, ay, by;
            internal static Map Identity => new Map { bx = 1, by = 1 };
        }

        internal static Presentation Read(string file)
        {
            using (var doc = PresentationDocument.Open(file, false))
            {
                var pp = doc.PresentationPart;
                var p = new Presentation();
                var size = pp.Presentation.SlideSize;
                if (size != null) { p.slideWidth = size.Cx.Value / Emu; p.slideHeight = size.Cy.Value / Emu; }

                var layouts = new Dictionary<SlideLayoutPart, CustomLayout>();
                bool first = true;
                foreach (var mid in pp.Presentation.SlideMasterIdList?.Elements<P.SlideMasterId>() ?? Enumerable.Empty<P.SlideMasterId>())
                {
                    var master = (SlideMasterPart)pp.GetPartById(mid.RelationshipId);
                    foreach (var lid in master.SlideMaster.SlideLayoutIdList?.Elements<P.SlideLayoutId>() ?? Enumerable.Empty<P.SlideLayoutId>())
                    {
                        var lp = (SlideLayoutPart)master.GetPartById(lid.RelationshipId);
                        var layout = new CustomLayout(p, lp.SlideLayout.CommonSlideData?.Name?.Value ?? "");
                        layouts[lp] = layout;
                        if (first) p.layouts.Add(layout);
                    }
                    first = false;
                }

                foreach (var sid in pp.Presentation.SlideIdList?.Elements<P.SlideId>() ?? Enumerable.Empty<P.SlideId>())
                {
                    var sp = (SlidePart)pp.GetPartById(sid.RelationshipId);
                    layouts.TryGetValue(sp.SlideLayoutPart, out var layout);
                    var slide = new Slide(p, layout) { hidden = sp.Slide.Show?.Value == false };
                    var tree = sp.Slide.CommonSlideData?.ShapeTree;
                    if (tree != null) ReadTree(sp, tree, slide, null, Map.Identity);
                    slide.nextShapeId = slide.AllShapes().Select(s => s.id).DefaultIfEmpty(1).Max() + 1;
                    p.slides.Add(slide);
                }
                return p;
            }
        }

        private static void ReadTree(SlidePart part, OpenXmlElement tree, Slide slide, Shape group, Map m)
        {
            foreach (var e in tree.ChildElements)
            {
                Shape s = null;
                if (e is P.Shape sp) s = ReadShape(part, sp);
                else if (e is P.Picture pic) s = ReadPicture(part, pic);
                else if (e is P.ConnectionShape cxn)
                {
                    s = new Shape { type = MsoShapeType.msoLine };
                    Name(s, cxn.NonVisualConnectionShapeProperties?.NonVisualDrawingProperties);
                    Geometry(s, cxn.ShapeProperties?.Transform2D);
                    Formats(s, cxn.ShapeProperties, cxn.ShapeStyle, false);
                }
                else if (e is P.GraphicFrame gf)
                {
                    var uri = gf.Graphic?.GraphicData?.Uri?.Value ?? "";
                    s = new Shape { type = uri.EndsWith("/table") ? MsoShapeType.msoTable : uri.EndsWith("/chart") ? MsoShapeType.msoChart
                        : uri.EndsWith("/diagram") ? MsoShapeType.msoSmartArt : MsoShapeType.msoEmbeddedOLEObject };
                    Name(s, gf.NonVisualGraphicFrameProperties?.NonVisualDrawingProperties);
                    var x = gf.Transform;
                    if (x != null) Place(s, x.Offset?.X, x.Offset?.Y, x.Extents?.Cx, x.Extents?.Cy, null, null, null);
                }
                else if (e is P.GroupShape grp)
                {
                    s = new Shape { type = MsoShapeType.msoGroup };
                    Name(s, grp.NonVisualGroupShapeProperties?.NonVisualDrawingProperties);
                    var x = grp.GroupShapeProperties?.TransformGroup;
                    var inner = m;
                    if (x?.Offset != null && x.ChildOffset != null && x.Extents != null && x.ChildExtents != null)
                    {
                        double sx = x.ChildExtents.Cx.Value == 0 ? 1 : (double)x.Extents.Cx.Value / x.ChildExtents.Cx.Value;
                        double sy = x.ChildExtents.Cy.Value == 0 ? 1 : (double)x.Extents.Cy.Value / x.ChildExtents.Cy.Value;
                        inner = new Map
                        {
                            ax = m.ax + m.bx * (x.Offset.X.Value - x.ChildOffset.X.Value * sx), bx = m.bx * sx,
                            ay = m.ay + m.by * (x.Offset.Y.Value - x.ChildOffset.Y.Value * sy), by = m.by * sy
                        };
                    }
                    s.rotation = (x?.Rotation?.Value ?? 0) / 60000f;
                    s.slide = slide; s.parent = group;
                    ReadTree(part, grp, slide, s, inner);
                    if (s.items.Count == 0) continue;
                    (group == null ? slide.shapes : group.items).Add(s);
                    continue;
                }
                if (s == null) continue;
                if (s.type != MsoShapeType.msoGroup)
                {
                    s.left = (float)(m.ax + m.bx * s.left * Emu) / Emu; s.top = (float)(m.ay + m.by * s.top * Emu) / Emu;
                    s.width = (float)(s.width * m.bx); s.height = (float)(s.height * m.by);
                }
                s.slide = slide; s.parent = group;
                (group == null ? slide.shapes : group.items).Add(s);
            }
        }

        private static Shape ReadShape(SlidePart part, P.Shape sp)
        {
            var nv = sp.NonVisualShapeProperties;
            var ph = nv?.ApplicationNonVisualDrawingProperties?.PlaceholderShape;
            var spPr = sp.ShapeProperties;
            var s = new Shape
            {
                type = ph != null ? MsoShapeType.msoPlaceholder
                    : nv?.NonVisualShapeDrawingProperties?.TextBox?.Value == true ? MsoShapeType.msoTextBox
                    : spPr?.GetFirstChild<A.CustomGeometry>() != null ? MsoShapeType.msoFreeform : MsoShapeType.msoAutoShape
            };
            Name(s, nv?.NonVisualDrawingProperties);
            var prst = spPr?.GetFirstChild<A.PresetGeometry>()?.Preset?.InnerText;
            s.autoType = prst == null || prst == "rect" ? MsoAutoShapeType.msoShapeRectangle : prst == "ellipse" ? MsoAutoShapeType.msoShapeOval
                : prst == "roundRect" ? MsoAutoShapeType.msoShapeRoundedRectangle : MsoAutoShapeType.msoShapeNotPrimitive;
            var xfrm = spPr?.Transform2D ?? (ph != null ? LayoutXfrm(part, ph) : null);
            Geometry(s, xfrm);
            Formats(s, spPr, sp.ShapeStyle, s.type == MsoShapeType.msoAutoShape || s.type == MsoShapeType.msoFreeform);
            s.text = new TextBody { defRgb = sp.ShapeStyle?.FontReference != null && s.type != MsoShapeType.msoTextBox && ph == null ? 0xFFFFFF : 0 };
            var paragraphs = sp.TextBody?.Elements<A.Paragraph>().ToList() ?? new List<A.Paragraph>();
            for (int i = 0; i < paragraphs.Count; i++)
            {
                if (i > 0) s.text.chars.Add(new Ch { c = '\r', size = s.text.defSize, rgb = s.text.defRgb });
                foreach (var r in paragraphs[i].ChildElements)
                {
                    string t = r is A.Run run ? run.Text?.Text : r is A.Field f ? f.Text?.Text : r is A.Break ? "\v" : null;
                    if (t == null) continue;
                    var rp = r.GetFirstChild<A.RunProperties>();
                    // A run without its own size falls back to the body default of 18 points here.
                    // PowerPoint's Font.Size reports the size inherited from the layout's and
                    // master's text styles.
                    float size = rp?.FontSize != null ? rp.FontSize.Value / 100f : s.text.defSize;
                    int rgb = Color(rp?.GetFirstChild<A.SolidFill>()) ?? s.text.defRgb;
                    s.text.chars.AddRange(t.Select(c => new Ch { c = c, size = size, rgb = rgb }));
                }
            }
            if (s.text.chars.Count > 0) s.text.defSize = s.text.chars[0].size;
            return s;
        }

        private static Shape ReadPicture(SlidePart part, P.Picture pic)
        {
            var blip = pic.BlipFill?.Blip;
            byte[] bytes = null;
            if (blip?.Embed?.Value != null && part.GetPartById(blip.Embed.Value) is ImagePart img)
                using (var st = img.GetStream()) { var ms = new System.IO.MemoryStream(); st.CopyTo(ms); bytes = ms.ToArray(); }
            var type = blip?.Link?.Value != null ? MsoShapeType.msoLinkedPicture : MsoShapeType.msoPicture;
            var s = bytes != null ? Shape.Picture(bytes, type) : new Shape { type = type, lockAspect = true };
            Name(s, pic.NonVisualPictureProperties?.NonVisualDrawingProperties);
            Geometry(s, pic.ShapeProperties?.Transform2D);
            Formats(s, pic.ShapeProperties, pic.ShapeStyle, false);
            if (bytes == null) { s.origW = s.width; s.origH = s.height; }
            return s;
        }

        /// <summary>A placeholder without its own position takes the one of its layout's placeholder.</summary>
        private static A.Transform2D LayoutXfrm(SlidePart part, P.PlaceholderShape ph)
        {
            var layoutTree = part.SlideLayoutPart?.SlideLayout?.CommonSlideData?.ShapeTree;
            var masterTree = part.SlideLayoutPart?.SlideMasterPart?.SlideMaster?.CommonSlideData?.ShapeTree;
            foreach (var tree in new[] { layoutTree, masterTree })
                foreach (var sp in tree?.Elements<P.Shape>() ?? Enumerable.Empty<P.Shape>())
                {
                    var lph = sp.NonVisualShapeProperties?.ApplicationNonVisualDrawingProperties?.PlaceholderShape;
                    if (lph == null || sp.ShapeProperties?.Transform2D == null) continue;
                    bool sameIdx = ph.Index != null && lph.Index != null && ph.Index.Value == lph.Index.Value;
                    bool sameType = ph.Type != null && lph.Type != null && ph.Type.InnerText == lph.Type.InnerText;
                    if (sameIdx || sameType) return sp.ShapeProperties.Transform2D;
                }
            return null;
        }

        private static void Name(Shape s, P.NonVisualDrawingProperties nv)
        {
            s.id = (int)(nv?.Id?.Value ?? 0);
            s.name = nv?.Name?.Value ?? "";
            s.visible = nv?.Hidden?.Value != true;
        }

        private static void Geometry(Shape s, A.Transform2D x)
        {
            if (x == null) return;
            Place(s, x.Offset?.X, x.Offset?.Y, x.Extents?.Cx, x.Extents?.Cy, x.Rotation, x.HorizontalFlip, x.VerticalFlip);
        }

        private static void Place(Shape s, Int64Value x, Int64Value y, Int64Value cx, Int64Value cy, Int32Value rot, BooleanValue flipH, BooleanValue flipV)
        {
            s.left = (x?.Value ?? 0) / Emu; s.top = (y?.Value ?? 0) / Emu;
            s.width = (cx?.Value ?? 0) / Emu; s.height = (cy?.Value ?? 0) / Emu;
            s.rotation = (rot?.Value ?? 0) / 60000f;
            s.flipH = flipH?.Value == true; s.flipV = flipV?.Value == true;
        }

        /// <summary>Fill, line and shadow from the shape's own properties, else from its style reference.</summary>
        private static void Formats(Shape s, OpenXmlCompositeElement spPr, P.ShapeStyle style, bool styledFill)
        {
            var fill = spPr?.ChildElements.FirstOrDefault(c => c is A.NoFill || c is A.SolidFill || c is A.GradientFill || c is A.BlipFill || c is A.PatternFill);
            if (fill == null) s.fill = new Fmt { visible = styledFill && style?.FillReference != null && style.FillReference.Index?.Value != 0, rgb = Accent1 };
            else if (fill is A.NoFill) s.fill = new Fmt { visible = false };
            else if (fill is A.SolidFill sf) s.fill = new Fmt { visible = true, rgb = Color(sf) ?? Accent1 };
            else if (fill is A.GradientFill gf)
            {
                var stops = gf.GradientStopList?.Elements<A.GradientStop>().ToList() ?? new List<A.GradientStop>();
                s.fill = new Fmt { visible = true, type = MsoFillType.msoFillGradient, rgb = Color(stops.FirstOrDefault()) ?? Accent1,
                    grad = stops.Count > 2 ? MsoGradientColorType.msoGradientMultiColor : MsoGradientColorType.msoGradientTwoColors };
            }
            else s.fill = new Fmt { visible = true, type = fill is A.BlipFill ? MsoFillType.msoFillPicture : MsoFillType.msoFillPatterned };

            var ln = spPr?.GetFirstChild<A.Outline>();
            var lnFill = ln?.ChildElements.FirstOrDefault(c => c is A.NoFill || c is A.SolidFill || c is A.GradientFill);
            bool styledLine = style?.LineReference != null && style.LineReference.Index?.Value != 0;
            s.line = new Fmt
            {
                visible = lnFill == null ? styledLine : !(lnFill is A.NoFill),
                rgb = Color(lnFill) ?? 0x8F522F,
                weight = ln?.Width != null ? ln.Width.Value / Emu : 0.75f
            };

            var shadow = spPr?.GetFirstChild<A.EffectList>()?.GetFirstChild<A.OuterShadow>();
            s.shadow = new Fmt { visible = shadow != null, rgb = Color(shadow) ?? 0 };
        }

        /// <summary>The first sRGB colour under an element, as an OLE value.</summary>
        private static int? Color(OpenXmlElement e)
        {
            // Only an sRGB value is read. A theme, system or preset colour gives null here, so the
            // caller's fixed default applies; PowerPoint reports the colour that the theme
            // resolves it to.
            var hex = e?.Descendants<A.RgbColorModelHex>().FirstOrDefault()?.Val?.Value;
            if (hex == null || !int.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int v)) return null;
            return ((v >> 16) & 0xFF) | (v & 0xFF00) | ((v & 0xFF) << 16);
        }
    }
}
