/*
 * Draws a bitmap scaled to fit a rectangle, keeping its aspect ratio and centring it.
 * DrawBitmapInsideRectangle takes its scale from CalculateZoomToFitRatio and can cap it at 1.
 * SetHighQualityPaint only sets smoothing options on a Graphics, which affect its later drawing.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace NorviTo
{
    public static class PaintUtility
    {
        public static void SetHighQualityPaint(Graphics g)
        {
            g.CompositingQuality = CompositingQuality.HighQuality;
            g.InterpolationMode = InterpolationMode.HighQualityBicubic;
            g.PixelOffsetMode = PixelOffsetMode.HighQuality;
            g.SmoothingMode = SmoothingMode.HighQuality;
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
        }

        public static float CalculateZoomToFitRatio(Size bitmapSize, SizeF destSize)
        {
            // Tries the width-limited ratio first: a 200x100 bitmap in a 100x100 area gives 0.5,
            // so height 50 fits; otherwise the height limits the ratio.
            if (((destSize.Width / bitmapSize.Width) * bitmapSize.Height) <= destSize.Height)
            {
                return destSize.Width / bitmapSize.Width;
            }
            else
            {
                return destSize.Height / bitmapSize.Height;
            }
        }

        public static void DrawBitmapInsideRectangle(Graphics g, Bitmap bitmap, RectangleF rectangle, bool allowUpsizing)
        {
            RectangleF sourceRect = new RectangleF(0, 0, bitmap.Width, bitmap.Height);
            RectangleF destRect = rectangle;

            float factor = CalculateZoomToFitRatio(bitmap.Size, destRect.Size);
            // Without upsizing, a small bitmap keeps its pixel size.
            if (!allowUpsizing && factor > 1f) factor = 1f;
            // Splits the leftover space evenly: a 100-wide rectangle and a 50-wide scaled image
            // give an X offset of 25.
            destRect = new RectangleF(
                destRect.X + (destRect.Width - (bitmap.Width * factor)) / 2f,
                destRect.Y + (destRect.Height - (bitmap.Height * factor)) / 2f,
                (bitmap.Width * factor),
                (bitmap.Height * factor)
                );

            g.DrawImage(bitmap, destRect, sourceRect, GraphicsUnit.Pixel);
        }
    }
}
