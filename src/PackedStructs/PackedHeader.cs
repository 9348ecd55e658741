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

        /// <summary>
        /// A 16.16 fixed-point number: Code is the whole part, Index the fraction in 1/65536.
        /// </summary>
        public float GetScale()
        {
            return Code + Index / 65536f;
        }

        public void SetScale(float scale)
        {
            int value = (int)Math.Round(scale * 65536.0);
            Code = (short)(value >> 16);
            Index = (ushort)(value & 0xFFFF);
        }
    }
}
