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
        public static Color MakeColor(int a, int f, int ab)
        {
            return Color.Empty;
        }
        public static Color Interpolate(Color a, Color f, int ab)
        {
            return Color.Empty;
        }
        public static Color Blend(Color a, Color f, int ab)
        {
            return Color.Empty;
        }
        public static Color Tint(Color a, Color f, int ab)
        {
            return Color.Empty;
        }
        public static int ClampToRange(int a, int f)
        {
            return 0;
        }
        internal static Color ScaleColor(int a, int f, int ab)
        {
            return Color.Empty;
        }
        internal static Color CreateGradientColor(int a, int f, int ab)
        {
            return Color.Empty;
        }
        internal static int GetStepCount(int a, int f)
        {
            return 0;
        }
        internal static Color LerpColor(Color a, Color f, int ab)
        {
            return Color.Empty;
        }
        internal static int GetIndexOffset(int a, int f)
        {
            return 0;
        }
        internal static double ScaleValue(double a, double f)
        {
            return 0;
        }
        internal static double Normalize(double a)
        {
            return 0;
        }
    }
}
