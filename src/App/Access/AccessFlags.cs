using System;

namespace App.Access
{
    /// <summary>
    /// TWAIN data groups (DG_*), a 32-bit field that can be combined.
    /// </summary>
    [Flags]
    internal enum AccessFlags
    {
        Flag1 = 1, // DG_CONTROL
        Flag2 = 2 // DG_IMAGE
    }
}
