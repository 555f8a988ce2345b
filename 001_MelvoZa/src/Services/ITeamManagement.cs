namespace MelvoZa.Services
{
    /// <summary>
    /// Teams and their folders.
    /// </summary>
    public interface ITeamManagement
    {
    }
}
