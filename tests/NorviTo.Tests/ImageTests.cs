/*
 * Runs the image code on small synthetic images: AutoExposure over a 16-bit buffer with a pixel
 * mask, BitmapUtility filters and watermark on 8-bit grey bitmaps built by Grey, and
 * PaintUtility's zoom-to-fit ratio. Unmanaged buffers come from Marshal and are freed in finally
 * blocks.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using Xunit;

namespace NorviTo.Tests
{
    public class ImageTests
    {
        [Fact]
        public void AutoExposureSpreadsTheActiveRangeAndLeavesMaskedPixelsOut()
        {
            // Active pixels from 1000 to 1100; the masked first column holds extremes.
            var pixels = new short[16 * 16];
            var mask = new byte[pixels.Length];
            for (var i = 0; i < pixels.Length; i++)
            {
                // Column c gets 1000 + c * 100 / 15, so column 1 is 1006 and column 15 is 1100.
                pixels[i] = (short)(1000 + i % 16 * 100 / 15);
                if (i % 16 == 0)
                {
                    mask[i] = 1;
                    // Masked column 0 alternates by row: 0 on even rows, 60000 on odd rows, both
                    // far outside the active range.
                    pixels[i] = (short)(i % 32 == 0 ? 0 : 60000);
                }
            }

            var buffer = Marshal.AllocHGlobal(pixels.Length * 2);
            var maskPointer = Marshal.AllocHGlobal(mask.Length);
            try
            {
                Marshal.Copy(pixels, 0, buffer, pixels.Length);
                Marshal.Copy(mask, 0, maskPointer, mask.Length);
                AutoExposure.Logger = Program.Logger;
                AutoExposure.Apply(buffer, maskPointer, 16, 16, true);
                var result = new byte[mask.Length];
                // The result is read as one byte per pixel from the start of the buffer, so index
                // 1 is row 0, column 1.
                Marshal.Copy(buffer, result, 0, result.Length);

                // Column 1 (1006) is the lowest active value and maps to 0, column 15 (1100) the
                // highest and maps to 255; the masked extremes do not widen the range.
                Assert.Equal(0, result[1]);
                Assert.Equal(255, result[15]);
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
                Marshal.FreeHGlobal(maskPointer);
            }
        }

        [Fact]
        public void FiltersSmoothSharpenAndBrightenACopyOnly()
        {
            // A lone bright pixel on a dark left half, and an edge to a light right half.
            using (var image = Grey(12, 12, (x, y) => x == 2 && y == 5 ? 255 : x < 6 ? 64 : 192))
            using (var copy = BitmapUtility.CopyBitmap(image))
            {
                BitmapUtility.Median(copy, 3);
                // All eight neighbours of the lone 255 are 64, so a 3 by 3 median gives 64; the
                // source image still holds 255.
                Assert.Equal(64, copy.GetPixel(2, 5).R);
                Assert.Equal(255, image.GetPixel(2, 5).R);

                BitmapUtility.UnsharpMask(copy, 3, 10);
                // Unsharp masking overshoots across the edge between x = 5 and x = 6, pushing the
                // dark side below 64 and the light side above 192.
                Assert.True(copy.GetPixel(5, 5).R < 64 && copy.GetPixel(6, 5).R > 192);

                // A gamma of 2 lifts grey 64 to 255 * (64 / 255) ^ (1 / 2) = 128.
                BitmapUtility.Gamma(copy, 2);
                Assert.Equal(128, copy.GetPixel(1, 1).R);
            }
        }

        [Fact]
        public void WatermarkMarksAFlatImage()
        {
            using (var image = Grey(200, 300, (x, y) => 128))
            {
                BitmapUtility.WatermarkBitmap(image);
                var marked = 0;
                // Every seventh pixel is sampled, about 8572 of 60000; more than 100 must differ
                // from the flat 128.
                for (var i = 0; i < 200 * 300; i += 7)
                {
                    if (image.GetPixel(i % 200, i / 200).R != 128) marked++;
                }
                Assert.True(marked > 100);
            }
        }

        [Fact]
        public void ZoomToFitScalesByTheSideThatFits()
        {
            Assert.Equal(1.5f, PaintUtility.CalculateZoomToFitRatio(new Size(200, 100), new SizeF(300, 300)));
            Assert.Equal(0.5f, PaintUtility.CalculateZoomToFitRatio(new Size(200, 100), new SizeF(300, 50)));
        }

        /// <summary>
        /// Pixels are row-major: index i holds grey(i % width, i / width).
        /// </summary>
        private static Bitmap Grey(int width, int height, Func<int, int, int> grey)
        {
            var pixels = new byte[width * height];
            for (var i = 0; i < pixels.Length; i++)
            {
                pixels[i] = (byte)grey(i % width, i / width);
            }

            var buffer = Marshal.AllocHGlobal(pixels.Length);
            try
            {
                Marshal.Copy(pixels, 0, buffer, pixels.Length);
                return BitmapUtility.Create8BppIndexedGrayBitmap(width, height, buffer);
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }
    }
}
