namespace MelvoZa.Api.Services.Organization
{
    /// <summary>
    /// The counts of automatic sign-ins.
    /// </summary>
    public interface IAutomaticStatisticsLoginService
    {
    }
}
