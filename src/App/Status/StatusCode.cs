namespace App.Status
{
    /// <summary>
    /// TWAIN return codes (TWRC_*).
    /// </summary>
    internal enum StatusCode : short
    {
        Code0 = 0, // TWRC_SUCCESS
        Code1 = 1, // TWRC_FAILURE
        Code4 = 4, // TWRC_DSEVENT
        Code5 = 5, // TWRC_NOTDSEVENT
        Code6 = 6 // TWRC_XFERDONE
    }
}
