using System.Collections.Generic;
using MelvoZa.Dto.Org;

namespace MelvoZa.Api.Services.Organization
{
    public partial interface IUserService
    {
        void Activate(string operatorId, ActivateUserPositionInfo info);

        void BatchChangePersonalFolderSize(string operatorId, List<string> userIds, long maxFolderSize);

        void UpdateSecLevel(string operatorId, List<string> userIds, int secLevel);

        int SetUserInfoStrategy(string operatorId, string[] userIds, string type, int value);

        void SetAvatar(string operatorId, string userId, byte[] image, string extension);
    }
}
