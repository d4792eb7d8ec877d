using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Runtime.InteropServices;

namespace NorviTo
{
    /// <summary>
    /// Image operations on 8bpp indexed bitmaps with a grey palette, where the palette index is
    /// the grey level. All of them work in place unless they return a new bitmap.
    /// </summary>
    public static class BitmapUtility
    {
        public static Bitmap Create8BppIndexedGrayBitmap(int width, int height, IntPtr buffer)
        {
            var bitmap = new Bitmap(width, height, PixelFormat.Format8bppIndexed);

            // Palette returns a copy, so it is edited and then assigned back.
            var palette = bitmap.Palette;
            for (var i = 0; i < palette.Entries.Length; i++)
            {
                palette.Entries[i] = Color.FromArgb(i, i, i);
            }
            bitmap.Palette = palette;

            var pixels = new byte[width * height];
            Marshal.Copy(buffer, pixels, 0, pixels.Length);
            WritePixels(bitmap, pixels);
            return bitmap;
        }

        public static void Invert(Bitmap bitmap)
        {
            var pixels = ReadPixels(bitmap);
            for (var i = 0; i < pixels.Length; i++)
            {
                pixels[i] = (byte)(255 - pixels[i]);
            }
            WritePixels(bitmap, pixels);
        }

        public static Bitmap CopyBitmap(Bitmap bitmap)
        {
            var copy = new Bitmap(bitmap.Width, bitmap.Height, bitmap.PixelFormat);
            copy.Palette = bitmap.Palette;
            WritePixels(copy, ReadPixels(bitmap));
            return copy;
        }

        /// <summary>
        /// Applies out = 255 * (in / 255) ^ (1 / gamma), so a gamma above 1 brightens mid grey and
        /// one below 1 darkens it; black and white stay put.
        /// </summary>
        public static void Gamma(Bitmap bitmap, double gamma)
        {
            var table = new byte[256];
            for (var i = 0; i < 256; i++)
            {
                table[i] = (byte)Math.Round(255 * Math.Pow(i / 255d, 1 / gamma));
            }

            var pixels = ReadPixels(bitmap);
            for (var i = 0; i < pixels.Length; i++)
            {
                pixels[i] = table[pixels[i]];
            }
            WritePixels(bitmap, pixels);
        }

        /// <summary>
        /// Replaces each pixel with the median of the size x size window around it, with the
        /// pixels beyond the edges taken from the nearest edge.
        /// </summary>
        public static void Median(Bitmap bitmap, int size)
        {
            var width = bitmap.Width;
            var height = bitmap.Height;
            // An even size reaches one pixel further right and down than left and up; leaning the
            // other way would let a bright corner pixel fill over half of a 4 x 4 window.
            var before = (size - 1) / 2;
            // The median is the value at this rank in the sorted window.
            var half = size * size / 2;
            var pixels = ReadPixels(bitmap);
            var result = new byte[pixels.Length];
            var histogram = new int[256];
            var rows = new int[size];

            // The window's histogram slides along each row: only the column that leaves and the
            // one that enters are counted, and the median moves from where it was, so the cost
            // does not grow with size * size.
            for (var y = 0; y < height; y++)
            {
                for (var j = 0; j < size; j++)
                {
                    rows[j] = Clamp(y - before + j, 0, height - 1) * width;
                }

                Array.Clear(histogram, 0, histogram.Length);
                for (var i = 0; i < size; i++)
                {
                    var x = Clamp(i - before, 0, width - 1);
                    foreach (var row in rows)
                    {
                        histogram[pixels[row + x]]++;
                    }
                }

                var median = 0;
                // The number of pixels in the window below median.
                var below = 0;
                for (var x = 0; x < width; x++)
                {
                    if (x > 0)
                    {
                        var leaving = Clamp(x - 1 - before, 0, width - 1);
                        var entering = Clamp(x - before + size - 1, 0, width - 1);
                        foreach (var row in rows)
                        {
                            var value = pixels[row + leaving];
                            histogram[value]--;
                            if (value < median) below--;

                            value = pixels[row + entering];
                            histogram[value]++;
                            if (value < median) below++;
                        }
                    }

                    while (below > half)
                    {
                        median--;
                        below -= histogram[median];
                    }
                    while (below + histogram[median] <= half)
                    {
                        below += histogram[median];
                        median++;
                    }

                    result[y * width + x] = (byte)median;
                }
            }

            WritePixels(bitmap, result);
        }

        /// <summary>
        /// Sharpens by out = in + amount * (in - blurred), clamped to 0-255. effect is the side in
        /// pixels of the square box blur; strength is the amount in tenths, so 20 adds twice the
        /// difference.
        /// </summary>
        public static void UnsharpMask(Bitmap bitmap, int effect, int strength)
        {
            var width = bitmap.Width;
            var height = bitmap.Height;
            var pixels = ReadPixels(bitmap);
            var values = Array.ConvertAll(pixels, p => (int)p);

            // The box blur is done as a row pass then a column pass, each a running sum.
            var rowSums = new int[values.Length];
            for (var y = 0; y < height; y++)
            {
                SlidingSum(values, rowSums, y * width, 1, width, effect);
            }
            var boxSums = new int[values.Length];
            for (var x = 0; x < width; x++)
            {
                SlidingSum(rowSums, boxSums, x, width, height, effect);
            }

            var area = (double)effect * effect;
            var amount = strength / 10d;
            for (var i = 0; i < pixels.Length; i++)
            {
                var sharpened = values[i] + amount * (values[i] - boxSums[i] / area);
                pixels[i] = (byte)Math.Max(0, Math.Min(255, Math.Round(sharpened)));
            }
            WritePixels(bitmap, pixels);
        }

        /// <summary>
        /// Stamps the "not licensed" text diagonally across the image, white with a black outline
        /// so it shows on both dark and light areas.
        /// </summary>
        public static void WatermarkBitmap(Bitmap bitmap)
        {
            var width = bitmap.Width;
            var height = bitmap.Height;
            byte[] scratchBytes;

            // Graphics cannot draw on an indexed bitmap, so the text is drawn on a black scratch
            // bitmap: the outline in blue and the fill in white. Blue then says how much to
            // darken and red how much to lighten.
            using (var scratch = new Bitmap(width, height, PixelFormat.Format32bppArgb))
            using (var graphics = Graphics.FromImage(scratch))
            using (var path = new GraphicsPath())
            using (var family = new FontFamily(GenericFontFamilies.SansSerif))
            {
                graphics.Clear(Color.Black);
                graphics.SmoothingMode = SmoothingMode.AntiAlias;

                path.AddString(Properties.Resources.StringNotLicensed, family, (int)FontStyle.Bold, 100, PointF.Empty, StringFormat.GenericTypographic);
                var bounds = path.GetBounds();
                var diagonal = Math.Sqrt((double)width * width + (double)height * height);
                // The text spans most of the diagonal, from lower left to upper right.
                var scale = (float)(0.7 * diagonal / bounds.Width);
                graphics.TranslateTransform(width / 2f, height / 2f);
                graphics.RotateTransform((float)(-Math.Atan2(height, width) * 180 / Math.PI));
                graphics.ScaleTransform(scale, scale);
                graphics.TranslateTransform(-(bounds.Left + bounds.Width / 2), -(bounds.Top + bounds.Height / 2));

                using (var pen = new Pen(Color.Blue, bounds.Height / 6) { LineJoin = LineJoin.Round })
                {
                    graphics.DrawPath(pen, path);
                }
                graphics.FillPath(Brushes.White, path);

                scratchBytes = ReadBytes(scratch, PixelFormat.Format32bppArgb, 4);
            }

            var pixels = ReadPixels(bitmap);
            for (var i = 0; i < pixels.Length; i++)
            {
                // The bytes of each 32bpp pixel are blue, green, red, alpha.
                var blue = scratchBytes[i * 4];
                var red = scratchBytes[i * 4 + 2];
                if (blue == 0) continue;
                var darkened = pixels[i] * (255 - blue) / 255;
                pixels[i] = (byte)(darkened + (255 - darkened) * red / 255);
            }
            WritePixels(bitmap, pixels);
        }

        /// <summary>
        /// Returns unmanaged memory, freed by the caller with Marshal.FreeHGlobal, holding one byte
        /// per pixel of mask row by row: 1 where the mask is not black, else 0.
        /// </summary>
        public static IntPtr CopyMaskToPtr(Bitmap mask)
        {
            var bytes = ReadBytes(mask, PixelFormat.Format24bppRgb, 3);
            var flags = new byte[mask.Width * mask.Height];
            for (var i = 0; i < flags.Length; i++)
            {
                if (bytes[i * 3] != 0 || bytes[i * 3 + 1] != 0 || bytes[i * 3 + 2] != 0) flags[i] = 1;
            }

            var pointer = Marshal.AllocHGlobal(flags.Length);
            Marshal.Copy(flags, 0, pointer, flags.Length);
            return pointer;
        }

        private static byte[] ReadPixels(Bitmap bitmap)
        {
            return ReadBytes(bitmap, PixelFormat.Format8bppIndexed, 1);
        }

        // LockBits pads each row to Stride bytes; these copy row by row to and from tightly packed
        // arrays.
        private static byte[] ReadBytes(Bitmap bitmap, PixelFormat format, int bytesPerPixel)
        {
            var rowLength = bitmap.Width * bytesPerPixel;
            var bytes = new byte[rowLength * bitmap.Height];
            var data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, format);
            try
            {
                for (var y = 0; y < bitmap.Height; y++)
                {
                    Marshal.Copy(IntPtr.Add(data.Scan0, y * data.Stride), bytes, y * rowLength, rowLength);
                }
            }
            finally
            {
                bitmap.UnlockBits(data);
            }

            return bytes;
        }

        private static void WritePixels(Bitmap bitmap, byte[] pixels)
        {
            var width = bitmap.Width;
            var data = bitmap.LockBits(new Rectangle(0, 0, width, bitmap.Height), ImageLockMode.WriteOnly, PixelFormat.Format8bppIndexed);
            try
            {
                for (var y = 0; y < bitmap.Height; y++)
                {
                    Marshal.Copy(pixels, y * width, IntPtr.Add(data.Scan0, y * data.Stride), width);
                }
            }
            finally
            {
                bitmap.UnlockBits(data);
            }
        }

        // Sums of size consecutive samples along a line of count samples, step apart from start,
        // with samples beyond the ends taken from the nearest end. Each window starts (size - 1) / 2
        // before its sample, as in Median.
        private static void SlidingSum(int[] source, int[] target, int start, int step, int count, int size)
        {
            var before = (size - 1) / 2;
            var sum = 0;
            for (var i = 0; i < size; i++)
            {
                sum += source[start + Clamp(i - before, 0, count - 1) * step];
            }

            for (var i = 0; i < count; i++)
            {
                target[start + i * step] = sum;
                sum += source[start + Clamp(i - before + size, 0, count - 1) * step]
                    - source[start + Clamp(i - before, 0, count - 1) * step];
            }
        }

        private static int Clamp(int value, int min, int max)
        {
            return Math.Max(min, Math.Min(max, value));
        }
    }
}
