namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// The kind of client a sign-in comes from.
    /// </summary>
    public enum AuthenticationClientType
    {
        Web = 0,
        Server = 1,
        Other = 2,

        /// <summary>
        /// The virtual-drive client (the client type its sign-in sends by default).
        /// </summary>
        VDrive = 128
    }
}
