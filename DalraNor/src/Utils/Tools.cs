/*
 * Shared static helpers for the add-in: building server request URLs, toggling a control's
 * visibility, clearing browser data, loading and transforming images, encoding images as a DIB or
 * base64, and selecting slides from the active PowerPoint presentation. The slide selectors all
 * funnel through one private getSlides that takes the full slide list, applies a selection
 * function, then drops hidden slides unless asked to keep them. ConvertToDib relies on
 * GetImageData and WriteIntToByteArray to build a bitmap header plus pixel block by hand. The
 * image loaders resolve file paths through Env and return null when the cache check fails.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using DalraNor.Common;
using DalraNor.WpfControl;
using Config;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;
using Office = Microsoft.Office.Core;



namespace DalraNor.Utils
{
    public class Tools
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetPath(Dictionary<string, string> values = null)
        {
            // Delegates with an empty path, so the result is the server host followed by the query
            // string.
            return Tools.GetPath("", values);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetPath(string path, Dictionary<string, string> values = null)
        {
            // Parameters start with "?" unless the path already carries a query, in which case
            // they continue it with "&".
            string query = "?";
            if (path.Contains("?"))
            {
                query = "&";
            }

            if (values == null)
            {
                values = new Dictionary<string, string>();
            }

            // Add writes into the caller's dictionary and throws ArgumentException if it already
            // holds a "client" or "version" key.
            values.Add("client", Constant.ClientName);
            values.Add("version", Config.Constant.Version);

            foreach (KeyValuePair<string, string> value in values)
            {
                // Each pair is written as key:value, not key=value, with a trailing "&" after
                // every pair.
                query += value.Key + ":" + value.Value + "&";
            }

            // There are always at least the two added pairs, so this drops the final "&"; e.g.
            // path "/a" with {id:5} becomes "/a?id:5&client:…&version:…" prefixed by the host.
            query = query.Remove(query.Length - 1, 1);

            string host = Constant.COM_SERVER_HOST;

            // The host is prepended only when the path does not already start with it, so full
            // URLs pass through unchanged.
            if (!path.StartsWith(host))
                path = host + path;

            return path + query;
        }

        /// <summary>
        /// Sets the instance's public "Visible" property to val, or, when val is null, to the
        /// negation of its current value; the null case assumes the property is a bool and throws
        /// otherwise.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Trigger(object instance, object val = null)
        {
            if (instance == null)
            {
                return;
            }

            System.Reflection.PropertyInfo prop = instance.GetType().GetProperty("Visible");

            if (prop != null)
            {
                // A non-null val is passed as is, so its type must match the property's type or
                // SetValue throws.
                prop.SetValue(instance, val ?? !(bool)prop.GetValue(instance, null), null);
            }
        }

        /// <summary>
        /// Deletes the pages' local storage and the cookie jars the web forms set, so the next page
        /// starts signed out.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void CleanBrowserData()
        {
            if (Directory.Exists(Constant.LocalStoragePath))
            {
                Directory.Delete(Constant.LocalStoragePath, true);
            }
            // File.Delete does nothing when the file is missing, but it throws if the cookie
            // directory itself does not exist.
            File.Delete(Path.Combine(Constant.CookiePath, "cookie.dat"));
            File.Delete(Path.Combine(Constant.CookiePath, "rallevik"));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static System.Windows.Media.SolidColorBrush getHexColor(string color)
        {
            // Accepts anything WPF's BrushConverter parses, such as "#FF8800" or a named color; a
            // value it cannot parse throws.
            return (System.Windows.Media.SolidColorBrush)(new System.Windows.Media.BrushConverter().ConvertFrom(color));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static System.Windows.Media.Imaging.BitmapImage getBitmapImage(string name, string folder = "")
        {
            // The path comes from Env, and a failed cache check yields null instead of an
            // exception.
            string imageFile = Env.getImage(name, folder);

            if (Cache.CheckFile(imageFile))
            {
                return new System.Windows.Media.Imaging.BitmapImage(new System.Uri(imageFile));
            }
            else
            {
                return null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static System.Drawing.Image getImage(string name, string folder)
        {
            string imageFile = Env.getImage(name, folder);

            if (Cache.CheckFile(imageFile))
            {
                return System.Drawing.Image.FromFile(imageFile);
            }
            else
            {
                return null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static System.Drawing.Image getImage(System.Windows.Forms.PictureBox box)
        {
            // The image is looked up by the control's Name in the "common" folder, with the box's
            // current Image as the fallback.
            System.Drawing.Image image = Tools.getImage(box.Name, @"common");

            if (image == null)
            {
                return box.Image;
            }

            return image;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static System.Drawing.Image SetImageOpacity(System.Drawing.Image image, float opacity)
        {
            try
            {
                // The output bitmap is the same size as the source and is drawn fully through the
                // alpha-scaling attributes.
                System.Drawing.Bitmap bmp = new Bitmap(image.Width, image.Height);
                using (System.Drawing.Graphics gfx = System.Drawing.Graphics.FromImage(bmp))
                {
                    //create a color matrix object
                    ColorMatrix matrix = new ColorMatrix();
                    // Matrix33 scales the alpha channel, so 0.5 halves every pixel's alpha and 1
                    // keeps it.
                    matrix.Matrix33 = opacity;

                    //create image attributes
                    ImageAttributes attributes = new ImageAttributes();

                    //set the color(opacity) of the image
                    attributes.SetColorMatrix(matrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);

                    //now draw the image
                    gfx.DrawImage(image, new Rectangle(0, 0, bmp.Width, bmp.Height), 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, attributes);
                    attributes.Dispose();
                }

                return bmp;
            }
            catch
            {
                // Any GDI+ failure is reported as a null result rather than thrown.
                return null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<PowerPoint.Slide> getSlides(Func<List<PowerPoint.Slide>, List<PowerPoint.Slide>> action, bool hasHiddenSilde = false)
        {
            List<PowerPoint.Slide> slides = AddInInfo.app.ActivePresentation.Slides.Cast<PowerPoint.Slide>().ToList();
            // Selection runs on the complete list before hidden slides are filtered out, so index
            // ranges count hidden slides too.
            return action(slides).Where(slide => slide.SlideShowTransition.Hidden != Office.MsoTriState.msoTrue || hasHiddenSilde).ToList();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<PowerPoint.Slide> getSlides(int startIndex, int endIndex, bool hasHiddenSilde = false)
        {
            // startIndex is zero-based and endIndex exclusive: (2, 5) yields the slides numbered
            // 3, 4 and 5.
            return Tools.getSlides(slides => slides.Skip(startIndex).Take(endIndex - startIndex).ToList(), hasHiddenSilde);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<PowerPoint.Slide> getSlides(bool allSlide, bool hasHiddenSilde = false)
        {
            if (allSlide)
            {
                int count = AddInInfo.app.ActivePresentation.Slides.Count;
                return Tools.getSlides(0, count, hasHiddenSilde);
            }

            // SlideIndex is one-based, so (index - 1, index) selects just the current slide; if
            // that slide is hidden and hasHiddenSilde is false, the list is empty.
            int index = AddInInfo.app.ActiveWindow.View.Slide.SlideIndex;
            return Tools.getSlides(index - 1, index, hasHiddenSilde);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<PowerPoint.Slide> getSlides(IEnumerable<DalraNor.WpfControl.SlideRangeData.SlidePage> pages, bool hasHiddenSilde = false)
        {
            List<int> indexs = pages
                .Select(p =>
                {
                    // Each range is normalized so that a reversed range such as 5–3 still covers
                    // pages 3 to 5.
                    int start = Math.Min(p.startPage, p.endPage);
                    int end = Math.Max(p.startPage, p.endPage);
                    return new List<int> { start, end };
                })
                .Aggregate(new List<int>(), (l, c) =>
                {
                    for (int v = c.FirstOrDefault(); v <= c.LastOrDefault(); v++)
                    {
                        // Contains keeps the list free of duplicates, so ranges 3–5 and 4–6 give
                        // [3, 4, 5, 6]; empty input gives an empty list.
                        if (!l.Contains(v))
                        {
                            l.Add(v);
                        }
                    }
                    return l;
                });

            // Slides are matched by their one-based position, so page numbers beyond the slide
            // count select nothing.
            return Tools.getSlides(slides => slides.Where((PowerPoint.Slide p, int i) => indexs.Contains(i + 1)).ToList(), hasHiddenSilde);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsValidGDIPlusImage(string filename)
        {
            try
            {
                // Any exception from GDI+ while decoding the file counts as invalid, and the
                // bitmap is disposed at once.
                using (new Bitmap(filename))
                {
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void WriteIntToByteArray(byte[] data, int startIndex, int bytes, bool littleEndian, UInt32 value)
        {
            int lastByte = bytes - 1;

            if (data.Length < startIndex + bytes)
            {
                throw new ArgumentOutOfRangeException("data", "Data array must be large enought to accommodate value of " + bytes.ToString() + " at index " + startIndex.ToString() + ".");
            }

            for (int i = 0; i < bytes; i++)
            {
                // Byte i is the i-th least significant byte; little-endian puts it at startIndex +
                // i, big-endian at the mirrored slot. For example, 0x1234 in 2 little-endian bytes
                // gives 0x34 then 0x12.
                int offs = startIndex + (littleEndian ? i : lastByte - i);
                data[offs] = (byte)((value >> (8 * i)) & 0xff);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        // 获取位图文件的颜色深度为32的原始数据
        public static byte[] GetImageData(Bitmap sourceImage, out int stride)
        {
            // The bits are locked in the bitmap's own pixel format, and the row stride reported by
            // GDI+ may include padding that is copied along with the pixels.
            BitmapData sourceData = sourceImage.LockBits(new Rectangle(0, 0, sourceImage.Width, sourceImage.Height), ImageLockMode.ReadOnly, sourceImage.PixelFormat);

            stride = sourceData.Stride;

            byte[] data = new byte[stride * sourceImage.Height];

            Marshal.Copy(sourceData.Scan0, data, 0, data.Length);

            sourceImage.UnlockBits(sourceData);

            return data;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static byte[] ConvertToDib(System.Drawing.Image image)
        {
            byte[] bits;

            int width = image.Width;
            int height = image.Height;

            // 先绘制，img别的格式转为位图
            using (Bitmap bitmap = new Bitmap(image.Width, image.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb))
            {
                using (Graphics gfx = Graphics.FromImage(bitmap))
                {
                    gfx.DrawImage(image, new Rectangle(0, 0, bitmap.Width, bitmap.Height));
                }

                // Rotate180FlipX amounts to a vertical flip, reversing the row order.
                bitmap.RotateFlip(RotateFlipType.Rotate180FlipX);
                int stride;
                bits = GetImageData(bitmap, out stride);

                // gdi用的图形布局是从左下角开始，因此，需要调整下图片的方向
            }

            // 图片原始数据转为DIB格式
            int dibSize = 40 + 12 + bits.Length;

            byte[] data = new byte[dibSize];

            // The fields written are header size, width, positive height, 1 plane, 32 bits per
            // pixel, compression 3 (BI_BITFIELDS) and image size; bytes 24–39 stay zero.
            WriteIntToByteArray(data, 0, 4, true, 40);
            WriteIntToByteArray(data, 4, 4, true, (UInt32)width);
            WriteIntToByteArray(data, 8, 4, true, (UInt32)height);
            WriteIntToByteArray(data, 12, 2, true, 1);
            WriteIntToByteArray(data, 14, 2, true, 32);
            WriteIntToByteArray(data, 16, 4, true, 3);
            WriteIntToByteArray(data, 20, 4, true, (uint)bits.Length);
            // With BI_BITFIELDS, the three masks after the header tell which bits of each pixel
            // hold red, green and blue, and the pixel data starts right after them at offset 52.
            WriteIntToByteArray(data, 40, 4, true, 0x00ff0000);
            WriteIntToByteArray(data, 44, 4, true, 0x0000ff00);
            WriteIntToByteArray(data, 48, 4, true, 0x000000ff);

            Array.Copy(bits, 0, data, 52, bits.Length);

            return data;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static System.Drawing.Image base64ToImage(string data)
        {
            var values = data.Split(',');
            // The input must contain a comma, as in a data URI, and only the part after the first
            // comma is decoded; without one, values[1] throws.
            var bytes = System.Convert.FromBase64String(values[1]);
            var stream = new MemoryStream();
            stream.Write(bytes, 0, bytes.Length);

            // The stream is left open because GDI+ needs the source stream for the whole lifetime
            // of an image created from it.
            return System.Drawing.Image.FromStream(stream);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string imageToBase64(string path)
        {
            using (var image = System.Drawing.Image.FromFile(path))
            using (var stream = new MemoryStream())
            {
                // The image is re-encoded in its original format, and the result carries no
                // "data:…," prefix, so base64ToImage cannot read it directly.
                image.Save(stream, image.RawFormat);

                var bytes = stream.ToArray();

                return System.Convert.ToBase64String(bytes);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static System.Drawing.Image ResizeImage(System.Drawing.Image image, int width, int height)
        {
            Rectangle destRect = new Rectangle(0, 0, width, height);
            // The target size is used as given, so the aspect ratio is not preserved; the source
            // resolution is copied over.
            Bitmap destImage = new Bitmap(width, height);

            destImage.SetResolution(image.HorizontalResolution, image.VerticalResolution);

            using (Graphics graphics = Graphics.FromImage(destImage))
            {
                graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
                graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;

                using (ImageAttributes wrapMode = new ImageAttributes())
                {
                    // TileFlipXY mirrors the image at its borders during sampling, which keeps
                    // bicubic interpolation from blending in transparent pixels along the edges.
                    wrapMode.SetWrapMode(System.Drawing.Drawing2D.WrapMode.TileFlipXY);
                    graphics.DrawImage(image, destRect, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, wrapMode);
                }
            }

            return destImage;
        }

    }
}
