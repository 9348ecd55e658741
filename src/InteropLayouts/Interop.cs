/*
 * Declares a native layout packed on two-byte boundaries: two shorts followed by a pointer-sized
 * handle.
 */
using System;
using System.Runtime.InteropServices;

namespace InteropLayouts
{
    internal class Interop
    {
        [StructLayout(LayoutKind.Sequential, Pack = 2)]
        internal class NativeHeader
        {
            public short Cap;

            public short ConType;

            public IntPtr Handle;
        }
    }
}
