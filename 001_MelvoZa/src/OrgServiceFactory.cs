namespace MelvoZa
{
    /// <summary>
    /// The organisation services by name.
    /// </summary>
    public static class OrgServiceFactory
    {
    }
}
