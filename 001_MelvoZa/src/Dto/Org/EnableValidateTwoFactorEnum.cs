namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// The second factor asked at sign-in.
    /// </summary>
    public enum EnableValidateTwoFactorEnum
    {
        None = 0
    }
}
