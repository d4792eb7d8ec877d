/*
 * Holds one X-ray bitmap with its serial number and acquisition date, and builds an enhanced copy
 * on first request when ApplyEnhancement is set. The enhanced copy is cached until
 * ClearEnhancedImage disposes it, so later CaptureSettings changes only take effect after
 * clearing. Rotations and flips apply to both the original and any cached copy.
 */
using System;
using System.Drawing;

namespace NorviTo
{
    public class XrayImage : IDisposable
    {
        public string SerialNumber { get; set; }
        public Bitmap OriginalImage { get; set; }
        public DateTime AcquisitionDate { get; set; }
        public bool ApplyEnhancement { get; set; }
        private Bitmap _enhancedImage;

        public Bitmap FinishedImage
        {
            get
            {
                // With enhancement off, the original bitmap itself is returned, not a copy.
                if (ApplyEnhancement == false)
                {
                    return OriginalImage;
                }
                else
                {
                    // The pipeline runs only when no cached copy exists; later calls return the
                    // same bitmap.
                    if (_enhancedImage == null)
                    {
                        _enhancedImage = BitmapUtility.CopyBitmap(OriginalImage);
                        if (CaptureSettings.ApplyGamma)
                        {
                            // GammaAmount is a percentage, so a setting of 150 gives a gamma of
                            // 1.5.
                            BitmapUtility.Gamma(_enhancedImage, CaptureSettings.GammaAmount / 100d);
                        }
                        if (CaptureSettings.ApplyPreSmoothing)
                        {
                            // Smoothing can run both before and after sharpening, so noise is not
                            // amplified by the unsharp mask.
                            BitmapUtility.Median(_enhancedImage, CaptureSettings.PreSmoothingStrength);
                        }
                        if (CaptureSettings.ApplySharpening)
                        {
                            BitmapUtility.UnsharpMask(_enhancedImage, CaptureSettings.SharpeningEffect, CaptureSettings.SharpeningStrength);
                        }
                        if (CaptureSettings.ApplyPostSmoothing)
                        {
                            BitmapUtility.Median(_enhancedImage, CaptureSettings.PostSmoothingStrength);
                        }
                    }

                    return _enhancedImage;
                }
            }
        }

        public void ClearEnhancedImage()
        {
            _enhancedImage?.Dispose();
            _enhancedImage = null;
        }

        public void Rotate90()
        {
            OriginalImage.RotateFlip(RotateFlipType.Rotate90FlipNone);
            // Turning the cached copy too avoids re-running the pipeline after a rotation.
            _enhancedImage?.RotateFlip(RotateFlipType.Rotate90FlipNone);
        }

        public void Rotate180()
        {
            OriginalImage.RotateFlip(RotateFlipType.Rotate180FlipNone);
            _enhancedImage?.RotateFlip(RotateFlipType.Rotate180FlipNone);
        }

        public void Flip()
        {
            OriginalImage.RotateFlip(RotateFlipType.RotateNoneFlipX);
            _enhancedImage?.RotateFlip(RotateFlipType.RotateNoneFlipX);
        }

        public void Dispose()
        {
            // Both bitmaps are released, and the cached copy is released first.
            _enhancedImage?.Dispose();
            OriginalImage?.Dispose();
        }
    }
}
