namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// The kind of client a sign-in comes from.
    /// </summary>
    public enum AuthenticationClientType
    {
        Web = 0,
        Server = 1,
        Other = 2
    }
}
