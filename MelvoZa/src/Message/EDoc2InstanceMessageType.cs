namespace MelvoZa.Message
{
    /// <summary>
    /// The kinds of message that an instance sends to those who listen for its events.
    /// </summary>
    public enum EDoc2InstanceMessageType
    {
        SecurityScan_Isolated = 1
    }
}
