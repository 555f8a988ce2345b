namespace MelvoZa.Security
{
    /// <summary>
    /// How the client that opens a secured document is checked: not at all, by its IP range, by its MAC address.
    /// </summary>
    public enum ValidateType
    {
        None = 0,
        IpRange = 1,
        MacAddress = 2
    }
}
