namespace Codes
{
    /// <summary>
    /// TWAIN messages (MSG_*).
    /// </summary>
    internal enum CodeKind : short
    {
        Alpha = 0x0001, // MSG_GET
        Beta = 0x0003, // MSG_GETDEFAULT
        Gamma = 0x0301, // MSG_OPENDSM
        Delta = 0x0302, // MSG_CLOSEDSM
        Epsilon = 0x0401, // MSG_OPENDS
        Zeta = 0x0402, // MSG_CLOSEDS
        Eta = 0x0601, // MSG_PROCESSEVENT
        Theta = 0x0403, // MSG_USERSELECT
        Iota = 0x0501, // MSG_DISABLEDS
        Kappa = 0x0502, // MSG_ENABLEDS
        Lambda = 0x0701 // MSG_ENDXFER
    }
}
