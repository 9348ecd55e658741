using System;
using System.Drawing;
using System.Windows.Forms;

namespace ColorHelpers
{
    /// <summary>
    /// Holds no state and every member is static. Colour results equal to Color.Empty do not
    /// compare equal to Color.FromArgb(0, 0, 0, 0) under ==, so test them with IsEmpty.
    /// </summary>
    internal class ColorMath
    {
        /// <summary>
        /// An opaque colour, each channel clamped to 0..255.
        /// </summary>
        public static Color MakeColor(int red, int green, int blue)
        {
            return Color.FromArgb(ClampToRange(red, 255), ClampToRange(green, 255), ClampToRange(blue, 255));
        }
        /// <summary>
        /// The colour percent (0..100) of the way from start to end, alpha too.
        /// </summary>
        public static Color Interpolate(Color start, Color end, int percent)
        {
            return Mix(start, end, ClampToRange(percent, 100), 100);
        }
        /// <summary>
        /// The foreground painted over the background with opacity (0..255); the background's alpha
        /// is kept.
        /// </summary>
        public static Color Blend(Color background, Color foreground, int opacity)
        {
            return Color.FromArgb(background.A, LerpColor(background, foreground, opacity));
        }
        /// <summary>
        /// The color multiplied by tint channel by channel, reached by percent from color; color's
        /// alpha is kept.
        /// </summary>
        public static Color Tint(Color color, Color tint, int percent)
        {
            return Interpolate(color, Color.FromArgb(color.A, color.R * tint.R / 255, color.G * tint.G / 255, color.B * tint.B / 255), percent);
        }
        public static int ClampToRange(int value, int max)
        {
            return Math.Max(0, Math.Min(value, max));
        }
        /// <summary>
        /// The grey of level value*multiplier/divisor, clamped; Empty when divisor is 0.
        /// </summary>
        internal static Color ScaleColor(int value, int multiplier, int divisor)
        {
            if (divisor == 0)
            {
                return Color.Empty;
            }
            int level = value * multiplier / divisor;
            return MakeColor(level, level, level);
        }
        /// <summary>
        /// The colour step of steps (step clamped to 0..steps) of the way from black to argb, with
        /// argb's alpha; Empty when steps is not positive.
        /// </summary>
        internal static Color CreateGradientColor(int step, int steps, int argb)
        {
            if (steps <= 0)
            {
                return Color.Empty;
            }
            Color target = Color.FromArgb(argb);
            int clamped = ClampToRange(step, steps);
            return Color.FromArgb(target.A, target.R * clamped / steps, target.G * clamped / steps, target.B * clamped / steps);
        }
        /// <summary>
        /// How many steps of size step cover |length|; 0 when step is not positive.
        /// </summary>
        internal static int GetStepCount(int length, int step)
        {
            return step <= 0 ? 0 : (int)Math.Ceiling(Math.Abs((double)length) / step);
        }
        internal static Color LerpColor(Color start, Color end, int amount)
        {
            return Mix(start, end, ClampToRange(amount, 255), 255);
        }
        internal static int GetIndexOffset(int index, int size)
        {
            return index * size;
        }
        internal static double ScaleValue(double value, double factor)
        {
            return value * factor;
        }
        internal static double Normalize(double value)
        {
            return Math.Max(0, Math.Min(value, 1));
        }
        private static Color Mix(Color start, Color end, int part, int whole)
        {
            return Color.FromArgb(start.A + (end.A - start.A) * part / whole, start.R + (end.R - start.R) * part / whole,
                start.G + (end.G - start.G) * part / whole, start.B + (end.B - start.B) * part / whole);
        }
    }
}
