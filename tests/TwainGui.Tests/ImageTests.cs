/*
 * Checks ImageUtilities by example on small generated bitmaps. It covers color-model conversions,
 * noise filters that change and return their argument, a dotting pass that returns a new bitmap,
 * and predicates and transforms that answer questions about a bitmap's pixels, size, resolution
 * and pixel format. Helpers build solid 24-bit fills and a 32-bit gradient with varied alpha, and
 * compare bitmaps pixel by pixel through packed ARGB.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using ImageColorProcessing;
using Xunit;
using Predicates = ImageColorProcessing.ImageUtilities.BitmapPredicates;
using Transforms = ImageColorProcessing.ImageUtilities.BitmapTransforms;

namespace TwainGui.Tests
{
    public class ImageTests
    {
        /// <summary>
        /// The 24-bit format gives no alpha channel, which is why HasAlpha is expected to be false
        /// on these fills.
        /// </summary>
        private static Bitmap Filled(int width, int height, Color color)
        {
            Bitmap image = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            using (Graphics graphics = Graphics.FromImage(image))
            {
                graphics.Clear(color);
            }
            return image;
        }

        /// <summary>
        /// Each channel grows 8 per step, so a 32x32 image peaks at 31*8 = 248 and (31+31)*4 = 248,
        /// and never overflows a byte. Alpha follows x, so column 0 is fully transparent.
        /// </summary>
        private static Bitmap Varied(int size)
        {
            Bitmap image = new Bitmap(size, size, PixelFormat.Format32bppArgb);
            for (int y = 0; y < size; ++y)
            {
                for (int x = 0; x < size; ++x)
                {
                    image.SetPixel(x, y, Color.FromArgb(x * 8, x * 8, y * 8, (x + y) * 4));
                }
            }
            return image;
        }

        /// <summary>
        /// Sizes are compared first so GetPixel stays in bounds on both bitmaps, and the loop
        /// returns at the first pixel that differs.
        /// </summary>
        private static bool Equal(Bitmap first, Bitmap second)
        {
            if (first.Size != second.Size)
            {
                return false;
            }
            for (int y = 0; y < first.Height; ++y)
            {
                for (int x = 0; x < first.Width; ++x)
                {
                    if (first.GetPixel(x, y).ToArgb() != second.GetPixel(x, y).ToArgb())
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        [Fact]
        public void ColorModelsFollowTheirRules()
        {
            ImageUtilities.YCbCrColor white = ImageUtilities.YCbCrColor.FromColor(Color.White);
            // Luma uses the 16 to 235 range: white gives 235, and (16, 128, 128) converts back to
            // black.
            Assert.Equal(235, white.Luma);
            Assert.Equal(Color.White.ToArgb(), white.GetRgb().ToArgb());
            Assert.Equal(Color.Black.ToArgb(), new ImageUtilities.YCbCrColor(16, 128, 128).GetRgb().ToArgb());

            ImageUtilities.HslColor red = ImageUtilities.HslColor.FromRgb(255, 0, 0);
            // Pure red gives hue 0, full saturation and luminance one half.
            Assert.Equal(0f, red.GetHue());
            Assert.Equal(1f, red.GetSaturation());
            Assert.Equal(0.5f, red.GetLuminance());
        }

        [Fact]
        public void NoiseChangesTheBitmapInPlace()
        {
            Bitmap grey = Filled(32, 32, Color.Gray);
            // The noise filter must return the very bitmap it was given, and comparing it with a
            // fresh gray fill proves the pixels really changed.
            Assert.Same(grey, ImageUtilities.BitmapAdjuster.AddMonochromaticNoise(grey, 0.5f));
            Assert.False(Equal(grey, Filled(32, 32, Color.Gray)));
            // At full strength on black, monochromatic noise may leave only pure black or pure
            // white pixels.
            Bitmap black = ImageUtilities.BitmapAdjuster.AddMonochromaticNoise(Filled(32, 32, Color.Black), 1f);
            for (int i = 0; i < 32 * 32; ++i)
            {
                Assert.Contains(black.GetPixel(i % 32, i / 32).ToArgb(), new[] { Color.Black.ToArgb(), Color.White.ToArgb() });
            }

            Bitmap polychromatic = Varied(32);
            Assert.Same(polychromatic, ImageUtilities.BitmapAdjuster.AddPolychromaticNoise(polychromatic, 0.5f));
            Assert.False(Equal(polychromatic, Varied(32)));
            // Full polychromatic noise on black must lift the image above level 240, under the
            // strict comparison shown by the gray checks below.
            Assert.True(Predicates.IsAboveLevel(ImageUtilities.BitmapAdjuster.AddPolychromaticNoise(Filled(32, 32, Color.Black), 1f), 240));

            Bitmap uneven = Varied(32);
            // Uneven noise keeps the same object and size and changes colors, while the loop below
            // requires every pixel's alpha, which differs per column in Varied, to stay the same.
            Assert.Same(uneven, ImageUtilities.BitmapAdjuster.AddUnevenNoise(uneven, 1f));
            Assert.Equal(new Size(32, 32), uneven.Size);
            Assert.False(Equal(uneven, Varied(32)));
            Bitmap original = Varied(32);
            for (int i = 0; i < 32 * 32; ++i)
            {
                Assert.Equal(original.GetPixel(i % 32, i / 32).A, uneven.GetPixel(i % 32, i / 32).A);
            }
        }

        [Fact]
        public void ProcessImageDotsACopy()
        {
            Bitmap white = Filled(16, 16, Color.White);
            // ProcessImage returns a new bitmap and leaves the source untouched. With 255 and 2,
            // every pixel ends up either still white or red; with 0 and 0, the result equals the
            // source.
            Bitmap dotted = ImageUtilities.ProcessImage(white, 255, 2, Color.Red);
            Assert.NotSame(white, dotted);
            Assert.True(Equal(white, Filled(16, 16, Color.White)));
            Assert.False(Equal(white, dotted));
            for (int i = 0; i < 16 * 16; ++i)
            {
                Assert.Contains(dotted.GetPixel(i % 16, i / 16).ToArgb(), new[] { Color.White.ToArgb(), Color.Red.ToArgb() });
            }
            Assert.True(Equal(white, ImageUtilities.ProcessImage(white, 0, 0, Color.Red)));
        }

        [Fact]
        public void PredicatesCheckWithoutChanging()
        {
            Bitmap grey = Filled(4, 2, Color.Gray);
            // Point maps are indexed [row, column], so a 4-wide, 2-high image takes [2, 4] and the
            // transposed [4, 2] fails.
            Point[,] points = new Point[2, 4];
            Assert.True(Predicates.CheckPointMap(grey, points));
            Assert.True(Predicates.VerifyPointMap(grey, points));
            Assert.False(Predicates.CheckPointMap(grey, new Point[4, 2]));
            // An in-bounds (1, 0) at [1, 3] still passes CheckPointMap but fails the stricter
            // VerifyPointMap, and x = 4, equal to the width, fails CheckPointMap.
            points[1, 3] = new Point(1, 0);
            Assert.True(Predicates.CheckPointMap(grey, points));
            Assert.False(Predicates.VerifyPointMap(grey, points));
            points[1, 3] = new Point(4, 0);
            Assert.False(Predicates.CheckPointMap(grey, points));

            ImageUtilities.Offset[,] offsets = new ImageUtilities.Offset[2, 4];
            // Length 1 at angle pi steps one pixel left: from [0, 3] that lands at x = 2, inside
            // the image, but from [0, 0] it lands at x = -1, outside it.
            offsets[0, 3] = new ImageUtilities.Offset { Angle = Math.PI, Length = 1 };
            Assert.True(Predicates.ContainsOffsets(grey, offsets));
            offsets[0, 0] = new ImageUtilities.Offset { Angle = Math.PI, Length = 1 };
            Assert.False(Predicates.ContainsOffsets(grey, offsets));

            // Color.Gray has channels of 128. IsAboveLevel is strict, passing 127 and failing 128.
            // IsInRange with the flag set needs a limit of at least 128, and with it clear at most
            // 128.
            Assert.True(Predicates.IsAboveLevel(grey, 127));
            Assert.False(Predicates.IsAboveLevel(grey, 128));
            // Width over height is 4/2 = 2, which passes as is. The inverse, 0.5, passes only with
            // the flag set.
            Assert.True(Predicates.CheckRatio(grey, 2, false));
            Assert.False(Predicates.CheckRatio(grey, 0.5, false));
            Assert.True(Predicates.CheckRatio(grey, 0.5, true));
            Assert.True(Predicates.IsInRange(grey, 128, true));
            Assert.False(Predicates.IsInRange(grey, 127, true));
            Assert.True(Predicates.IsInRange(grey, 128, false));
            Assert.False(Predicates.IsInRange(grey, 129, false));
            grey.SetResolution(300, 300);
            // At 300 dpi, 300.4 is accepted and 301 is not, so the tolerance lies somewhere under
            // one dot per inch.
            Assert.True(Predicates.IsScaled(grey, 300.4));
            Assert.False(Predicates.IsScaled(grey, 301));

            Bitmap column = Filled(4, 2, Color.White);
            column.SetPixel(0, 0, Color.Black);
            column.SetPixel(0, 1, Color.Black);
            // A black left column on white counts as flipped only with the flag off.
            Assert.True(Predicates.IsFlipped(column, false));
            Assert.False(Predicates.IsFlipped(column, true));

            Bitmap framed = Filled(6, 6, Color.White);
            // The pixel at (2, 3) lies outside a 2-pixel edge band, while (1, 4) lies inside it.
            // Adding the second one turns HasBorder(framed, 2, false) false. Solid gray passes
            // width 1 only with the flag off.
            framed.SetPixel(2, 3, Color.Black);
            Assert.True(Predicates.HasBorder(framed, 2, true));
            Assert.False(Predicates.HasBorder(framed, 3, false));
            framed.SetPixel(1, 4, Color.Black);
            Assert.False(Predicates.HasBorder(framed, 2, false));
            Assert.True(Predicates.HasBorder(Filled(6, 6, Color.Gray), 1, false));
            Assert.False(Predicates.HasBorder(Filled(6, 6, Color.Gray), 1, true));

            // The gray last column and last row form a one-pixel band on the right and bottom
            // edges. A width of 3 is wider than that band, and the final assert shows HasShadow
            // leaves the pixels alone.
            Bitmap shadowed = Filled(6, 6, Color.White);
            for (int i = 0; i < 6; ++i)
            {
                shadowed.SetPixel(5, i, Color.Gray);
                shadowed.SetPixel(i, 5, Color.Gray);
            }
            Assert.True(Predicates.HasShadow(shadowed, 1, true));
            Assert.False(Predicates.HasShadow(shadowed, 1, false));
            Assert.False(Predicates.HasShadow(shadowed, 3, true));
            Assert.Equal(Color.Gray.ToArgb(), shadowed.GetPixel(5, 0).ToArgb());
        }

        [Fact]
        public void TransformsCheckAndScale()
        {
            Bitmap grey = Filled(4, 2, Color.Gray);
            Assert.True(Transforms.IsValid(grey));
            Assert.False(Transforms.IsValid(null));

            Bitmap halves = Filled(2, 1, Color.White);
            halves.SetPixel(0, 0, Color.Black);
            // With the flag off, scaling 2x1 to 4x2 copies pixels: target x 0 and 1 take source x
            // 0, which is black, and x 2 and 3 take source x 1, which is white. A zero width gives
            // null rather than an exception.
            Bitmap nearest = Transforms.Transform(halves, 4, 2, false);
            Assert.Equal(new Size(4, 2), nearest.Size);
            Assert.Equal(Color.Black.ToArgb(), nearest.GetPixel(1, 1).ToArgb());
            Assert.Equal(Color.White.ToArgb(), nearest.GetPixel(2, 0).ToArgb());
            Assert.Equal(new Size(3, 3), Transforms.Transform(halves, 3, 3, true).Size);
            Assert.Null(Transforms.Transform(halves, 0, 2, true));

            Assert.True(Transforms.IsGrayscale(grey));
            Assert.False(Transforms.IsGrayscale(Filled(1, 1, Color.Red)));
            Assert.True(Transforms.IsWithinLimit(grey, 4));
            Assert.False(Transforms.IsWithinLimit(grey, 3));
            Assert.True(Transforms.CheckSignedValue(grey, 127));
            Assert.True(Transforms.CheckSignedValue(grey, -128));
            Assert.False(Transforms.CheckSignedValue(Filled(1, 1, Color.White), 1));
            // 128/255 is about 0.502, so 0.51 on every channel passes, but 0.5 on the last channel
            // fails.
            Assert.True(Transforms.IsInColorRange(grey, 0.51, 0.51, 0.51));
            Assert.False(Transforms.IsInColorRange(grey, 0.51, 0.51, 0.5));
            Assert.True(Transforms.ContainsRegion(grey, 2, 0, 2));
            Assert.False(Transforms.ContainsRegion(grey, 3, 0, 2));
            Assert.False(Transforms.ContainsRegion(grey, 0, 0, 0));

            ImageUtilities.ColorRegion region = new ImageUtilities.ColorRegion { Left = 1, Top = 1, Right = 9, Bottom = 9, Threshold = 10 };
            // Updating with 128 lets the gray image match. With Threshold 10, Update(250) leaves
            // MaxBlue at 255, the channel ceiling, not 260, and gray no longer matches.
            region.Update(128);
            Assert.True(Transforms.MatchesRegion(grey, region));
            region.Update(250);
            Assert.Equal(255, region.MaxBlue);
            Assert.False(Transforms.MatchesRegion(grey, region));
            // A region whose Left is 4, equal to the image width, fails even with the widest
            // threshold.
            region = new ImageUtilities.ColorRegion { Left = 4, Right = 9, Bottom = 9, Threshold = 255 };
            region.Update(0);
            Assert.False(Transforms.MatchesRegion(grey, region));

            // The 4x2 image has 8 pixels: IsBelowLimit needs a limit above 8, IsAboveLimit one
            // below 8, and IsInsideBounds accepts indices up to 7 only.
            Assert.True(Transforms.IsBelowLimit(grey, 9));
            Assert.False(Transforms.IsBelowLimit(grey, 8));
            Assert.True(Transforms.IsAboveLimit(grey, 7));
            Assert.False(Transforms.IsAboveLimit(grey, 8));
            Assert.True(Transforms.IsInsideBounds(grey, 7));
            Assert.False(Transforms.IsInsideBounds(grey, 8));
            Assert.True(Transforms.IsOutsideBounds(grey, -1));
            Assert.False(Transforms.IsOutsideBounds(grey, 0));
            // new Bitmap(1, 1) defaults to 32-bit ARGB, so it has alpha while the 24-bit fill does
            // not. Only the 8-bit indexed format counts as indexed.
            Assert.True(Transforms.HasAlpha(new Bitmap(1, 1)));
            Assert.False(Transforms.HasAlpha(grey));
            Assert.True(Transforms.IsIndexed(new Bitmap(1, 1, PixelFormat.Format8bppIndexed)));
            Assert.False(Transforms.IsIndexed(grey));
        }
    }
}
