namespace App.Levels
{
    /// <summary>
    /// What HandleMessage makes of one window message.
    /// </summary>
    public enum Level
    {
        Minus1 = -1, // not a source event
        Level0 = 0, // a source event with no message
        Level1 = 1, // MSG_XFERREADY (257)
        Level2 = 2, // MSG_CLOSEDSREQ (258)
        Level3 = 3, // MSG_CLOSEDSOK (259)
        Level4 = 4 // MSG_DEVICEEVENT (260)
    }
}
