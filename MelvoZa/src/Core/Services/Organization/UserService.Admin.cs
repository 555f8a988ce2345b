using System.Collections.Generic;
using System.Linq;
using MelvoZa.Data.DataEntities;
using MelvoZa.Dto.Org;
using Newtonsoft.Json.Linq;

namespace MelvoZa.Core.Services.Organization
{
    /// <summary>
    /// What the administrator's users page sets on several users at once.
    /// </summary>
    public partial class UserService
    {
        /// <summary>
        /// Opens closed accounts again and gives them the positions (the one marked main as main position).
        /// </summary>
        public void Activate(string operatorId, ActivateUserPositionInfo info)
        {
            foreach (string userId in info.UserIds ?? new string[0])
            {
                UserModel model = GetModelByAnyId(userId);
                model.Status = (int)UserStatus.Normal;
                model.PasswordWrongCount = 0;
                foreach (ActivatePositionInfo position in info.ActivatePositions ?? new List<ActivatePositionInfo>())
                {
                    OrgServiceMgr.PositionService.AddUsersToPosition(position.PositionId, new[] { model.ID });
                    if (position.Main)
                    {
                        model.MainPositionId = position.PositionId;
                        model.MainDepartmentId = OrgServiceMgr.PositionService.GetPositionById(position.PositionId).DepartmentId;
                    }
                }
                OrgServiceMgr.DataProviderManager.UserDataProvider.Update(model);
            }
        }

        /// <summary>
        /// Sets the size the users' personal folders may reach.
        /// </summary>
        public void BatchChangePersonalFolderSize(string operatorId, List<string> userIds, long maxFolderSize)
        {
            foreach (UserModel model in userIds.Select(GetModelByAnyId))
            {
                model.MaxFolderSzie = maxFolderSize;
                OrgServiceMgr.DataProviderManager.UserDataProvider.Update(model);
            }
        }

        /// <summary>
        /// Gives the users the security level.
        /// </summary>
        public void UpdateSecLevel(string operatorId, List<string> userIds, int secLevel)
        {
            foreach (UserModel model in userIds.Select(GetModelByAnyId))
            {
                model.SecLevel = secLevel;
                OrgServiceMgr.DataProviderManager.UserDataProvider.Update(model);
            }
        }

        /// <summary>
        /// The set of the users' metadata that holds whether they may share (IsShare) and send out (IsOutgoing).
        /// </summary>
        private const string StrategyMetadata = "EDoc2Extension";

        private static readonly string[] StrategyFlags = { "IsShare", "IsOutgoing" };

        /// <summary>
        /// Sets one flag of the users' personal-space strategy (type "IsShare" or "IsOutgoing") to the value
        /// (ShareFolderEnum), keeping the other; a flag never set is enabled.
        /// </summary>
        public int SetUserInfoStrategy(string operatorId, string[] userIds, string type, int value)
        {
            if (!StrategyFlags.Contains(type))
            {
                return (int)EntityInfoServiceStatus.Failure;
            }
            foreach (UserModel model in userIds.Select(GetModelByAnyId))
            {
                var flags = new MetadataObject();
                foreach (string flag in StrategyFlags)
                {
                    flags.Add(flag, new MetadataValue(flag == type ? value : GetStrategyFlag(model.ID, flag)));
                }
                OrgServiceMgr.MetadataService.SetMetadata(operatorId, model.ID, MetadataType.User, StrategyMetadata, flags);
            }
            return (int)EntityInfoServiceStatus.Success;
        }

        private int GetStrategyFlag(string userId, string flag)
        {
            JToken value = ((MetadataService)OrgServiceMgr.MetadataService).GetAttributes(userId, MetadataType.User)[StrategyMetadata]?[flag];
            return value == null ? (int)ShareFolderEnum.Enable : value.Value<int>();
        }

        /// <summary>
        /// Puts the user in the groups of the list and takes it out of the others; a null list leaves them.
        /// </summary>
        private void SetGroups(string operatorId, string userId, List<string> groupIds)
        {
            if (groupIds == null)
            {
                return;
            }
            List<string> current = GetGroupList(userId).Select(g => g.ID).ToList();
            foreach (string groupId in current.Except(groupIds))
            {
                OrgServiceMgr.GroupService.RemoveUserFromGroup(groupId, userId);
            }
            foreach (string groupId in groupIds.Except(current))
            {
                OrgServiceMgr.GroupService.AddUserToGroup(operatorId, groupId, userId);
            }
        }
    }
}
