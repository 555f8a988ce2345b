using System.Collections.Generic;
using MelvoZa.Dto.Org;

namespace MelvoZa.Api.Services.Organization
{
    /// <summary>
    /// The counts of automatic sign-ins.
    /// </summary>
    public interface IAutomaticStatisticsLoginService
    {
        List<LoginStatisticsInfo> ExportAutomaticStatisticsLogin(SelectContext context);

        LoginStatisticsInfo GetLoginstatisticsInfo(int id);
    }
}
