/*
 * Native layout packed on two-byte boundaries: two shorts, marshalled in declared order.
 */
using System.Runtime.InteropServices;

namespace TwainNative
{
    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    internal class TwainEvent
    {
        public short ConditionCode;

        public short Reserved;
    }
}
