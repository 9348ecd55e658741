namespace App.Status
{
    /// <summary>
    /// TWAIN return codes (TWRC_*).
    /// </summary>
    internal enum StatusCode : short
    {
        Success = 0, // TWRC_SUCCESS
        Failure = 1, // TWRC_FAILURE
        DsEvent = 4, // TWRC_DSEVENT
        NotDsEvent = 5, // TWRC_NOTDSEVENT
        TransferDone = 6 // TWRC_XFERDONE
    }
}
