namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// What an account entered on the password pages is.
    /// </summary>
    public enum AccountType
    {
        Email = 0
    }
}
