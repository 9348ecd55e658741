/*
 * Displays one transferred page held as a global-memory DIB handle. The constructor locks the
 * handle and keeps it locked for the form's whole life, because Save As passes the locked header
 * and pixel pointers straight to the GDI+ save helper. The picture itself comes from a copy
 * wrapped in a BMP file header. Closing disposes that bitmap, then unlocks and frees the handle,
 * so the form owns the DIB from construction on.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using GdiPlusInterop;
using TwainScanner;

namespace TwainGui
{
    /// <summary>
    /// Shows one scanned page, a 24 or 32-bit DIB, saves it, and frees the DIB when the
    /// window closes.
    /// </summary>
    internal class PageForm : Form
    {
        private readonly IntPtr dib;

        private readonly IntPtr bitmapInfo;

        private readonly IntPtr pixels;

        private readonly Bitmap page;

        public PageForm(IntPtr dib)
        {
            this.dib = dib;
            // The lock stays held until the form closes, since bitmapInfo and pixels both point
            // into it.
            bitmapInfo = ScanController.GlobalLock(dib);
            // BITMAPINFOHEADER fields are read by offset: header size at 0, width at 4, height at
            // 8, bits per pixel at 14.
            int width = Marshal.ReadInt32(bitmapInfo, 4);
            int height = Marshal.ReadInt32(bitmapInfo, 8);
            int header = Marshal.ReadInt32(bitmapInfo);
            // Pixel data starts right after the header, with no color table in between for 24 or
            // 32-bit data.
            pixels = bitmapInfo + header;

            // The page is shown from a copy of the DIB behind a BMP file header.
            byte[] file = new byte[14 + header + (width * Marshal.ReadInt16(bitmapInfo, 14) + 31) / 32 * 4 * height];
            file[0] = (byte)'B';
            file[1] = (byte)'M';
            // Rows round up to 4 bytes: a 5-pixel 24-bit row is (5*24+31)/32*4 = 16 bytes, so with
            // a 40-byte header a 5x3 page makes 14+40+48 = 102 bytes, written at offset 2, with
            // the pixel offset 54 written at offset 10.
            BitConverter.GetBytes(file.Length).CopyTo(file, 2);
            BitConverter.GetBytes(14 + header).CopyTo(file, 10);
            Marshal.Copy(bitmapInfo, file, 14, file.Length - 14);
            // The MemoryStream is left open because a Bitmap loaded from a stream reads from it
            // for its whole lifetime.
            page = new Bitmap(new MemoryStream(file));

            Text = "Page";
            MenuStrip menu = new MenuStrip();
            menu.Items.Add("Save As...", null, (s, e) => SaveAs());
            PictureBox picture = new PictureBox { Image = page, Dock = DockStyle.Fill, SizeMode = PictureBoxSizeMode.Zoom };
            Controls.Add(picture);
            Controls.Add(menu);
            MainMenuStrip = menu;
            // Narrow pages still get a window at least 200 pixels wide, and the height adds room
            // for the menu strip.
            ClientSize = new Size(Math.Max(width, 200), height + menu.Height);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            page.Dispose();
            ScanController.GlobalUnlock(dib);
            ScanController.GlobalFree(dib);
            base.OnFormClosed(e);
        }

        private void SaveAs()
        {
            using (SaveFileDialog dialog = new SaveFileDialog { Filter = "PNG|*.png|BMP|*.bmp|JPEG|*.jpg|TIFF|*.tif|GIF|*.gif" })
            {
                // Saves from the locked DIB rather than the displayed copy, and a false return
                // from the helper brings up a message.
                if (dialog.ShowDialog(this) == DialogResult.OK && !GdiPlusNative.SaveDibToFile(dialog.FileName, bitmapInfo, pixels))
                {
                    MessageBox.Show(this, "The page could not be saved.", Text);
                }
            }
        }
    }
}
