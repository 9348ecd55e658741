/*
 * Native version record packed on two-byte boundaries: four shorts, followed by an inline
 * fixed-size text field.
 */
using System.Runtime.InteropServices;

namespace TwainNative
{
    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    internal struct TwainVersion
    {
        public short MajorNum;

        public short MinorNum;

        public short Language;

        public short Country;

        /// <summary>
        /// Occupies a fixed 34-character inline buffer in the native layout.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 34)]
        public string Info;
    }
}
