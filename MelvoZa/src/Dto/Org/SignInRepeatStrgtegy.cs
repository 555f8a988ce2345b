namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// What happens when an account signs in again while it is signed in.
    /// </summary>
    public enum SignInRepeatStrgtegy
    {
        Allow = 0
    }
}
