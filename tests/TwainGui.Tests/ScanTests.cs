/*
 * Drives ScanController end to end. The first test writes small 24-bit BMP pages, lists their
 * paths in SCANNER_PAGES joined by ':', then selects and enables the source. It expects the first
 * message to report a transfer with one DIB per page. Each DIB is saved through the GDI+ helper
 * and reloaded to check its size and pixels, and a later message must bring a close request that
 * disables the source. Other tests cover enabling with no pages, the screen depth and
 * PackedHeader's fixed-point scale.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using App.Levels;
using GdiPlusInterop;
using PackedStructs;
using TwainScanner;
using Xunit;

namespace TwainGui.Tests
{
    /// <summary>
    /// Runs ScanController against the stand-in in stubs/, which reads its pages from SCANNER_PAGES.
    /// </summary>
    public class ScanTests
    {
        /// <summary>
        /// Created once, when the class is first used, under the temp folder; source pages and
        /// saved copies share it.
        /// </summary>
        private static readonly string Folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "TwainGuiTests")).FullName;

        private static string MakePage(string name, int width, int height, Color color)
        {
            string path = Path.Combine(Folder, name);
            using (Bitmap page = new Bitmap(width, height, PixelFormat.Format24bppRgb))
            {
                using (Graphics graphics = Graphics.FromImage(page))
                {
                    graphics.Clear(color);
                }
                // The lime pixel at (1, 0) pins orientation: any vertical or horizontal flip of
                // these pages would move it.
                page.SetPixel(1, 0, Color.Lime);
                page.Save(path, ImageFormat.Bmp);
            }
            return path;
        }

        private static void AssertSaved(IntPtr dib, string name, int width, int height, Color color)
        {
            string path = Path.Combine(Folder, name);
            IntPtr info = ScanController.GlobalLock(dib);
            // The pixel pointer is the header address plus the header size read from its first
            // field, the same way PageForm finds it.
            Assert.True(GdiPlusNative.SaveDibToFile(path, info, info + Marshal.ReadInt32(info)));
            using (Bitmap saved = new Bitmap(path))
            {
                Assert.Equal(new Size(width, height), saved.Size);
                Assert.Equal(color.ToArgb(), saved.GetPixel(width - 1, height - 1).ToArgb());
                Assert.Equal(Color.Lime.ToArgb(), saved.GetPixel(1, 0).ToArgb());
            }
            // An unrecognised .xyz extension must make the save return false.
            Assert.False(GdiPlusNative.SaveDibToFile(Path.ChangeExtension(path, ".xyz"), info, info + Marshal.ReadInt32(info)));
            ScanController.GlobalUnlock(dib);
            // Unlock, then free: once GetPendingPages hands over a DIB, the caller owns it.
            ScanController.GlobalFree(dib);
        }

        [Fact]
        public void SelectsAcquiresSavesAndCloses()
        {
            Environment.SetEnvironmentVariable("SCANNER_PAGES", MakePage("red.bmp", 5, 3, Color.Red) + ":" + MakePage("blue.bmp", 4, 6, Color.Blue));
            ScanController scanner = new ScanController();
            scanner.SetWindowHandle(IntPtr.Zero);
            scanner.SelectSource();
            scanner.SetEnabled(true);
            Assert.True(scanner.IsEnabled());

            Message message = Message.Create(IntPtr.Zero, 0x200, IntPtr.Zero, IntPtr.Zero);
            Assert.Equal(Level.TransferReady, scanner.HandleMessage(ref message));
            ArrayList pages = scanner.GetPendingPages();
            Assert.Equal(2, pages.Count);
            AssertSaved((IntPtr)pages[0], "red.png", 5, 3, Color.Red);
            // The uppercase .BMP extension still saves, so extension matching ignores case.
            AssertSaved((IntPtr)pages[1], "blue-copy.BMP", 4, 6, Color.Blue);

            // The same message now yields a close request. ApplyEventCode disables the source,
            // after which messages are no longer claimed and no pages remain.
            Assert.Equal(Level.CloseRequest, scanner.HandleMessage(ref message));
            scanner.ApplyEventCode();
            Assert.False(scanner.IsEnabled());
            Assert.Equal(Level.NotSourceEvent, scanner.HandleMessage(ref message));
            Assert.Empty(scanner.GetPendingPages());
            scanner.Release();
        }

        [Fact]
        public void AcquiringWithoutPagesEnablesNothing()
        {
            // With SCANNER_PAGES cleared there are no pages, so enabling fails and messages pass
            // through unclaimed.
            Environment.SetEnvironmentVariable("SCANNER_PAGES", null);
            ScanController scanner = new ScanController();
            scanner.SetWindowHandle(IntPtr.Zero);
            scanner.SetEnabled(true);
            Assert.False(scanner.IsEnabled());
            Message message = Message.Create(IntPtr.Zero, 0x200, IntPtr.Zero, IntPtr.Zero);
            Assert.Equal(Level.NotSourceEvent, scanner.HandleMessage(ref message));
            scanner.Release();
        }

        [Fact]
        public void ScreenDepthIsBitsTimesPlanes()
        {
            // The expected value of 24 ties this test to a screen reporting that depth.
            Assert.Equal(24, ScanController.GetScreenColorDepth());
        }

        [Fact]
        public void PackedHeaderIsSixteenDotSixteenFixedPoint()
        {
            PackedHeader value = new PackedHeader();
            // Sixteen-dot-sixteen: -1.5 floors to a whole part of -2 plus a fraction of 0.5*65536
            // = 32768, which reads back exactly as -1.5.
            value.SetScale(-1.5f);
            Assert.Equal(-2, value.Code);
            Assert.Equal(32768, value.Index);
            Assert.Equal(-1.5f, value.GetScale());
            value.SetScale(300.25f);
            Assert.Equal(300.25f, value.GetScale());
            // 0.6 of one 65536th is rounded up to an Index of 1, not truncated to 0.
            value.SetScale(1f / 65536 * 0.6f);
            Assert.Equal(1, value.Index);
        }
    }
}
