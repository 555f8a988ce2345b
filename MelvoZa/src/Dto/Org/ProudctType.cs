namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// The kinds of client package, by the type number the download pages send.
    /// </summary>
    public enum ProudctType
    {
        VBoxWindows = 2,
        VBoxMac = 3,
        VBoxLinuxrpm = 8,
        VBoxLinuxdeb = 9,
        InWriterWindows = 10
    }
}
