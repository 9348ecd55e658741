/*
 * Native image description packed on two-byte boundaries: two PackedHeader resolutions, the pixel
 * width and length, then sample and pixel-format shorts.
 */
using System.Runtime.InteropServices;
using PackedStructs;

namespace TwainNative
{
    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    internal class TwainImageInfo
    {
        public PackedHeader XResolution;

        public PackedHeader YResolution;

        public int ImageWidth;

        public int ImageLength;

        public short SamplesPerPixel;

        /// <summary>
        /// Marshals inline as exactly eight shorts, so the array must keep that length.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public short[] BitsPerSample = new short[8];

        public short BitsPerPixel;

        public short Planar;

        public short PixelType;

        public short Compression;
    }
}
