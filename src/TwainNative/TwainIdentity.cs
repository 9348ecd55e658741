/*
 * Declares the identity record passed to and filled by the twain_32.dll entry points, with
 * sequential fields packed on 2-byte boundaries to match the native layout.
 */
using System;
using System.Runtime.InteropServices;

namespace TwainNative
{
    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    internal class TwainIdentity
    {
        public IntPtr Id;

        public TwainVersion Version;

        public short ProtocolMajor;

        public short ProtocolMinor;

        public int SupportedGroups;

        /// <summary>
        /// Each of the three names is marshalled as an inline buffer of 34 characters, so a longer
        /// string is cut short on the way out.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 34)]
        public string Manufacturer;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 34)]
        public string ProductFamily;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 34)]
        public string ProductName;
    }
}
