/*
 * Saves a device-independent bitmap to a file through GDI+ flat API calls. The encoder is picked
 * by matching the file's extension against the encoder list cached at type load. The DIB is then
 * wrapped in a native GDI+ bitmap, saved and disposed.
 */
using System;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace GdiPlusInterop
{
    public class GdiPlusNative
    {
        /// <summary>
        /// Fetched once and shared by every call.
        /// </summary>
        private static ImageCodecInfo[] encoders = ImageCodecInfo.GetImageEncoders();
        [DllImport("gdiplus.dll", EntryPoint = "GdipCreateBitmapFromGdiDib", ExactSpelling = true)]
        internal static extern int GdipCreateBitmapFromGdiDib(IntPtr bitmapInfo, IntPtr bitmapData, ref IntPtr bitmap);
        [DllImport("gdiplus.dll", EntryPoint = "GdipSaveImageToFile", ExactSpelling = true, CharSet = CharSet.Unicode)]
        internal static extern int GdipSaveImageToFile(IntPtr bmp, string filename,[In] ref Guid clsidEncoder, IntPtr encoderParams);
        [DllImport("gdiplus.dll", EntryPoint = "GdipDisposeImage", ExactSpelling = true)]
        internal static extern int GdipDisposeImage(IntPtr image);

        /// <summary>
        /// Saves a DIB, given as its BITMAPINFO and its pixel bits, to the file with the encoder
        /// that lists the file's extension. False when none does or GDI+ fails.
        /// </summary>
        public static bool SaveDibToFile(string fileName, IntPtr bitmapInfo, IntPtr pixels)
        {
            // Builds the "*.ext" form that encoder extension lists use, e.g. "scan.PNG" gives
            // "*.PNG", matched case-insensitively against each ';'-separated entry.
            string extension = "*" + Path.GetExtension(fileName);
            ImageCodecInfo encoder = Array.Find(encoders, e => Array.Exists(e.FilenameExtension.Split(';'), x => string.Equals(x, extension, StringComparison.OrdinalIgnoreCase)));
            IntPtr bitmap = IntPtr.Zero;
            // GDI+ returns 0 for success; the encoder check comes first, so no native bitmap is
            // created when no encoder matches.
            if (encoder == null || GdipCreateBitmapFromGdiDib(bitmapInfo, pixels, ref bitmap) != 0)
            {
                return false;
            }
            // Clsid is a property, so it is copied to a local to pass by ref.
            Guid clsid = encoder.Clsid;
            int status = GdipSaveImageToFile(bitmap, fileName, ref clsid, IntPtr.Zero);
            // Runs before the status is returned, so the native bitmap is freed even when saving
            // fails.
            GdipDisposeImage(bitmap);
            return status == 0;
        }
    }
}
