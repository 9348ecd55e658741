/*
 * Pins down ColorMath by example. It covers clamping into a range, building colors from
 * out-of-range channels, scaling and gradients that return an empty color for a zero divisor, step
 * and index helpers, and interpolation, blending and tinting of ARGB colors.
 */
using System.Drawing;
using ColorHelpers;
using Xunit;

namespace TwainGui.Tests
{
    public class ColorMathTests
    {
        /// <summary>
        /// Compares packed ARGB values, so two colors match whenever their channels do, even if one
        /// is named and the other is not.
        /// </summary>
        private static void AssertColor(int alpha, int red, int green, int blue, Color actual)
        {
            Assert.Equal(Color.FromArgb(alpha, red, green, blue).ToArgb(), actual.ToArgb());
        }

        [Fact]
        public void ColorArithmeticClampsAndEmpties()
        {
            Assert.Equal(0, ColorMath.ClampToRange(-5, 10));
            Assert.Equal(10, ColorMath.ClampToRange(15, 10));
            Assert.Equal(5, ColorMath.ClampToRange(5, 10));
            // Channels 300 and -1 clamp to 255 and 0, and the result is opaque.
            AssertColor(255, 255, 0, 7, ColorMath.MakeColor(300, -1, 7));

            AssertColor(255, 100, 100, 100, ColorMath.ScaleColor(10, 20, 2));
            AssertColor(255, 255, 255, 255, ColorMath.ScaleColor(100, 20, 2));
            // A zero divisor yields Color.Empty rather than an exception.
            Assert.True(ColorMath.ScaleColor(1, 1, 0).IsEmpty);

            int target = Color.FromArgb(128, 200, 100, 50).ToArgb();
            // Step 1 of 2 halves each target channel, taking 200,100,50 to 100,50,25, but keeps
            // alpha 128. Step 5 pins to the target and step -1 to black.
            AssertColor(128, 100, 50, 25, ColorMath.CreateGradientColor(1, 2, target));
            AssertColor(128, 200, 100, 50, ColorMath.CreateGradientColor(5, 2, target));
            AssertColor(128, 0, 0, 0, ColorMath.CreateGradientColor(-1, 2, target));
            Assert.True(ColorMath.CreateGradientColor(1, 0, target).IsEmpty);

            // A negative count of -7 still gives 4 steps of 2, and a zero step size gives 0.
            Assert.Equal(4, ColorMath.GetStepCount(-7, 2));
            Assert.Equal(0, ColorMath.GetStepCount(7, 0));
            Assert.Equal(12, ColorMath.GetIndexOffset(3, 4));
            Assert.Equal(3.0, ColorMath.ScaleValue(1.5, 2));
            Assert.Equal(0.0, ColorMath.Normalize(-1));
            Assert.Equal(1.0, ColorMath.Normalize(2));
            Assert.Equal(0.25, ColorMath.Normalize(0.25));

            Color clear = Color.FromArgb(0, 0, 0, 0);
            Color full = Color.FromArgb(200, 100, 50, 250);
            // An amount of 50 lands halfway on every channel, alpha included, and 150 and -5 are
            // clamped to the ends.
            AssertColor(100, 50, 25, 125, ColorMath.Interpolate(clear, full, 50));
            AssertColor(200, 100, 50, 250, ColorMath.Interpolate(clear, full, 150));
            AssertColor(0, 0, 0, 0, ColorMath.Interpolate(clear, full, -5));
            // LerpColor takes its amount out of 255: 51 is a fifth, so 200 becomes 40 and 250
            // becomes 50.
            AssertColor(40, 20, 10, 50, ColorMath.LerpColor(clear, full, 51));
            // Blend keeps the first color's alpha of 100 and moves each channel a fifth of the way
            // from 0 to 255, giving 51.
            AssertColor(100, 51, 51, 51, ColorMath.Blend(Color.FromArgb(100, 0, 0, 0), Color.White, 51));
            AssertColor(100, 100, 0, 50, ColorMath.Tint(Color.FromArgb(100, 200, 100, 50), Color.FromArgb(128, 0, 255), 100));
            AssertColor(100, 150, 50, 50, ColorMath.Tint(Color.FromArgb(100, 200, 100, 50), Color.FromArgb(128, 0, 255), 50));
        }
    }
}
