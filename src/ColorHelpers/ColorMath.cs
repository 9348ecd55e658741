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
        public static Color MakeColor(int a, int f, int ab)
        {
            return Color.FromArgb(ClampToRange(a, 255), ClampToRange(f, 255), ClampToRange(ab, 255));
        }
        /// <summary>
        /// ab percent (0..100) of the way from a to f, alpha too.
        /// </summary>
        public static Color Interpolate(Color a, Color f, int ab)
        {
            return Mix(a, f, ClampToRange(ab, 100), 100);
        }
        /// <summary>
        /// f painted over a with opacity ab (0..255); a's alpha is kept.
        /// </summary>
        public static Color Blend(Color a, Color f, int ab)
        {
            return Color.FromArgb(a.A, LerpColor(a, f, ab));
        }
        /// <summary>
        /// a multiplied by f channel by channel, reached by ab percent from a; a's alpha is kept.
        /// </summary>
        public static Color Tint(Color a, Color f, int ab)
        {
            return Interpolate(a, Color.FromArgb(a.A, a.R * f.R / 255, a.G * f.G / 255, a.B * f.B / 255), ab);
        }
        public static int ClampToRange(int a, int f)
        {
            return Math.Max(0, Math.Min(a, f));
        }
        /// <summary>
        /// The grey of level a*f/ab, clamped; Empty when ab is 0.
        /// </summary>
        internal static Color ScaleColor(int a, int f, int ab)
        {
            if (ab == 0)
            {
                return Color.Empty;
            }
            int level = a * f / ab;
            return MakeColor(level, level, level);
        }
        /// <summary>
        /// Step a (clamped to 0..f) of f steps from black to the colour ab, with ab's alpha; Empty
        /// when f is not positive.
        /// </summary>
        internal static Color CreateGradientColor(int a, int f, int ab)
        {
            if (f <= 0)
            {
                return Color.Empty;
            }
            Color target = Color.FromArgb(ab);
            int step = ClampToRange(a, f);
            return Color.FromArgb(target.A, target.R * step / f, target.G * step / f, target.B * step / f);
        }
        /// <summary>
        /// How many steps of f cover |a|; 0 when f is not positive.
        /// </summary>
        internal static int GetStepCount(int a, int f)
        {
            return f <= 0 ? 0 : (int)Math.Ceiling(Math.Abs((double)a) / f);
        }
        internal static Color LerpColor(Color a, Color f, int ab)
        {
            return Mix(a, f, ClampToRange(ab, 255), 255);
        }
        internal static int GetIndexOffset(int a, int f)
        {
            return a * f;
        }
        internal static double ScaleValue(double a, double f)
        {
            return a * f;
        }
        internal static double Normalize(double a)
        {
            return Math.Max(0, Math.Min(a, 1));
        }
        private static Color Mix(Color a, Color f, int part, int whole)
        {
            return Color.FromArgb(a.A + (f.A - a.A) * part / whole, a.R + (f.R - a.R) * part / whole,
                a.G + (f.G - a.G) * part / whole, a.B + (f.B - a.B) * part / whole);
        }
    }
}
