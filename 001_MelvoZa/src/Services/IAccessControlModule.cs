namespace MelvoZa.Services
{
    /// <summary>
    /// Permissions on named objects (forms and the like).
    /// </summary>
    public interface IAccessControlModule
    {
    }
}
