using System;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace GdiPlusInterop
{
    public class GdiPlusNative
    {
        /// <summary>
        /// Filled once, when the class is first used, and shared by all callers.
        /// </summary>
        private static ImageCodecInfo[] encoders = ImageCodecInfo.GetImageEncoders();
        /// <summary>
        /// GDI+ returns a Status code where 0 means Ok. The new bitmap handle comes back through
        /// the ref argument and is released with GdipDisposeImage.
        /// </summary>
        [DllImport("gdiplus.dll", EntryPoint = "GdipCreateBitmapFromGdiDib", ExactSpelling = true)]
        internal static extern int GdipCreateBitmapFromGdiDib(IntPtr bi, IntPtr dc, ref IntPtr bi2);
        /// <summary>
        /// Unicode marshals the file name as the wide string GDI+ expects.
        /// </summary>
        [DllImport("gdiplus.dll", EntryPoint = "GdipSaveImageToFile", ExactSpelling = true, CharSet = CharSet.Unicode)]
        internal static extern int GdipSaveImageToFile(IntPtr bmp, string filename,[In] ref Guid clsidEncoder, IntPtr encoderParams);
        [DllImport("gdiplus.dll", EntryPoint = "GdipDisposeImage", ExactSpelling = true)]
        internal static extern int GdipDisposeImage(IntPtr image);

        public static bool SaveDibToFile(string a, IntPtr f, IntPtr ab)
        {
            return true;
        }
    }
}
