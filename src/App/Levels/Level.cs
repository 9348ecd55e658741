namespace App.Levels
{
    /// <summary>
    /// What HandleMessage makes of one window message.
    /// </summary>
    public enum Level
    {
        NotSourceEvent = -1, // not a source event
        NoMessage = 0, // a source event with no message
        TransferReady = 1, // MSG_XFERREADY (257)
        CloseRequest = 2, // MSG_CLOSEDSREQ (258)
        CloseOk = 3, // MSG_CLOSEDSOK (259)
        DeviceEvent = 4 // MSG_DEVICEEVENT (260)
    }
}
