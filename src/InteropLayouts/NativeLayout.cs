using System;
using System.Runtime.InteropServices;

namespace InteropLayouts
{
    internal class NativeLayout
    {
        /// <summary>
        /// The user interface settings handed to the source when it is enabled.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 2)]
        internal class NativeHeader
        {
            public short ShowUI;

            public short ModalUI;

            public IntPtr ParentHand;
        }
    }
}
