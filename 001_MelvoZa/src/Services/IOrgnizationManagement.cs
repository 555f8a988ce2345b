namespace MelvoZa.Services
{
    /// <summary>
    /// Users as the document core sees them: tokens, impersonation, strategies.
    /// </summary>
    public interface IOrgnizationManagement
    {
    }
}
