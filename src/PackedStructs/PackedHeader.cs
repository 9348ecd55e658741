using System;
using System.Runtime.InteropServices;

namespace PackedStructs
{
    /// <summary>
    /// Pack = 2 keeps both 16-bit fields adjacent, four bytes in total.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    struct PackedHeader
    {
        public Int16 Code;
        public UInt16 Index;

        public float GetScale()
        {
            return 0f;
        }

        public void SetScale(float ab)
        {
        }
    }
}
