namespace Codes
{
    /// <summary>
    /// TWAIN messages (MSG_*).
    /// </summary>
    internal enum CodeKind : short
    {
        Get = 0x0001, // MSG_GET
        GetDefault = 0x0003, // MSG_GETDEFAULT
        OpenDsm = 0x0301, // MSG_OPENDSM
        CloseDsm = 0x0302, // MSG_CLOSEDSM
        OpenDs = 0x0401, // MSG_OPENDS
        CloseDs = 0x0402, // MSG_CLOSEDS
        ProcessEvent = 0x0601, // MSG_PROCESSEVENT
        UserSelect = 0x0403, // MSG_USERSELECT
        DisableDs = 0x0501, // MSG_DISABLEDS
        EnableDs = 0x0502, // MSG_ENABLEDS
        EndTransfer = 0x0701 // MSG_ENDXFER
    }
}
