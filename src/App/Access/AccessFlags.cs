using System;

namespace App.Access
{
    /// <summary>
    /// TWAIN data groups (DG_*), a 32-bit field that can be combined.
    /// </summary>
    [Flags]
    internal enum AccessFlags
    {
        Control = 1, // DG_CONTROL
        Image = 2 // DG_IMAGE
    }
}
