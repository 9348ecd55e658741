namespace App.Results
{
    /// <summary>
    /// TWAIN data argument types (DAT_*).
    /// </summary>
    internal enum ResultCode : short
    {
        Event = 2, // DAT_EVENT
        Identity = 3, // DAT_IDENTITY
        Parent = 4, // DAT_PARENT
        PendingTransfers = 5, // DAT_PENDINGXFERS
        Status = 8, // DAT_STATUS
        UserInterface = 9, // DAT_USERINTERFACE
        ImageInfo = 0x101, // DAT_IMAGEINFO
        ImageNativeTransfer = 0x104 // DAT_IMAGENATIVEXFER
    }
}
