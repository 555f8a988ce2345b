namespace MelvoZa.Services
{
    public class TeamManagement : EDoc2ServiceBase, ITeamManagement, IBaseManagement
    {
    }
}
