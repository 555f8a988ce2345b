namespace MelvoZa.Dto.Org.Remoting.ArgumentModel
{
    /// <summary>
    /// The form posted to the sign-in page.
    /// </summary>
    public class AccountLoginModel
    {
    }
}
