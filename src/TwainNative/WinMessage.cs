using System;
using System.Runtime.InteropServices;

namespace TwainNative
{
    /// <summary>
    /// The window message handed to the source, and the message code the source answers with.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    internal struct WinMessage
    {
        public IntPtr MessagePointer;

        public short MessageCode;
    }
}
