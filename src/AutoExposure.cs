using System;
using System.Runtime.InteropServices;
using BitFactory.Logging;

namespace NorviTo
{
    public static class AutoExposure
    {
        // Fractions of the counted pixels left below and above the window, so a few dead or hot
        // pixels cannot stretch it.
        private const double LowFraction = 0.005;
        private const double HighFraction = 0.995;

        public static CompositeLogger Logger { get; set; }

        /// <summary>
        /// Turns the sensor's width x height 16-bit pixels in buffer into width x height 8-bit
        /// pixels, written in place at the start of buffer. The grey window runs from the 0.5th to
        /// the 99.5th percentile of the histogram and is mapped linearly onto 0-255, clamped.
        /// mask holds width x height bytes, non-zero outside the sensor's active area; with
        /// excludeMaskedPixels those pixels are left out of the histogram. Masked pixels are
        /// still mapped through the same window like any other.
        /// </summary>
        public static void Apply(IntPtr buffer, IntPtr mask, int width, int height, bool excludeMaskedPixels)
        {
            var count = width * height;
            var pixels = new short[count];
            Marshal.Copy(buffer, pixels, 0, count);

            // The mask is only read when it is used, so a caller that does not exclude may pass
            // IntPtr.Zero.
            var masked = new byte[count];
            if (excludeMaskedPixels)
            {
                Marshal.Copy(mask, masked, 0, count);
            }

            var histogram = new int[65536];
            var counted = 0;
            for (var i = 0; i < count; i++)
            {
                if (masked[i] != 0) continue;
                histogram[(ushort)pixels[i]]++;
                counted++;
            }

            var low = Percentile(histogram, counted, LowFraction);
            var high = Percentile(histogram, counted, HighFraction);
            // A flat image would give an empty window and a division by zero.
            if (high <= low) high = low + 1;
            Logger.LogInfo($"Auto exposure window {low}-{high} from {counted} of {count} pixels.");

            var scale = 255d / (high - low);
            var output = new byte[count];
            for (var i = 0; i < count; i++)
            {
                var value = ((ushort)pixels[i] - low) * scale;
                output[i] = (byte)Math.Max(0, Math.Min(255, Math.Round(value)));
            }

            // All 16-bit pixels were read above, so overwriting the start of buffer loses nothing.
            Marshal.Copy(output, 0, buffer, count);
        }

        private static int Percentile(int[] histogram, int total, double fraction)
        {
            // The value of the pixel at this rank in ascending order.
            var rank = (long)(fraction * (total - 1));
            long cumulative = 0;
            for (var value = 0; value < histogram.Length; value++)
            {
                cumulative += histogram[value];
                if (cumulative > rank) return value;
            }

            return 0;
        }
    }
}
