namespace MelvoZa.Services
{
    /// <summary>
    /// Messages and their attachments.
    /// </summary>
    public interface IMessageManagement
    {
    }
}
