using MelvoZa.Dto.Org;

namespace MelvoZa.Api.Services.Organization
{
    /// <summary>
    /// The sign-in log.
    /// </summary>
    public interface ISignInLogService
    {
        int Delete(SignInLogSearchInfo searchInfo);
    }
}
