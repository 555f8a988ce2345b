namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// Kinds of client a user signs in from.
    /// </summary>
    public enum AuthenticationClientType
    {
    }
}
