namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// Where passwords are checked.
    /// </summary>
    public enum AuthenticationWay
    {
        Local = 0,
        LDAP = 1,
        DynamicPassword = 2
    }
}
