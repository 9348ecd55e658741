namespace App.Results
{
    /// <summary>
    /// TWAIN data argument types (DAT_*).
    /// </summary>
    internal enum ResultCode : short
    {
        Code2 = 2, // DAT_EVENT
        Code3 = 3, // DAT_IDENTITY
        Code4 = 4, // DAT_PARENT
        Code5 = 5, // DAT_PENDINGXFERS
        Code8 = 8, // DAT_STATUS
        Code9 = 9, // DAT_USERINTERFACE
        Code257 = 0x101, // DAT_IMAGEINFO
        Code260 = 0x104 // DAT_IMAGENATIVEXFER
    }
}
