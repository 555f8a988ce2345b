using System;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Data.DataEntities;
using MelvoZa.Dto.Org;
using MelvoZa.Dto.Org.Exceptions;
using MelvoZa.Services;

namespace MelvoZa.Core.Services.Organization
{
    /// <summary>
    /// The positions of the organisation (table PositionModel) and the users who hold them (a user's main
    /// position, and table UserPositionModel). A position that still has positions below it or users in it
    /// can't be deleted.
    /// </summary>
    public class PositionService : EDoc2ServiceBase, IPositionService, IBaseService
    {
        private OrganizationServiceManager OrgServiceMgr;

        public PositionService(OrganizationServiceManager orgServiceMgr)
        {
            OrgServiceMgr = orgServiceMgr;
            Initialize(orgServiceMgr.Instance);
        }

        public PositionInfo GetTopPosition()
        {
            return Map(OrgServiceMgr.DataProviderManager.PositionDataProvider.SelectFirstOrDefault(p => p.ParentId == null || p.ParentId == ""));
        }

        public PositionInfo GetPositionById(string positionId)
        {
            return Map(OrgServiceMgr.DataProviderManager.PositionDataProvider.SelectFirstOrDefault(p => p.ID == positionId));
        }

        public PositionInfo GetPositionByIdentityId(int identityId)
        {
            return Map(OrgServiceMgr.DataProviderManager.PositionDataProvider.SelectByPrimaryKeys(identityId));
        }

        public List<PositionInfo> GetChildPositions(string parentId)
        {
            return OrgServiceMgr.DataProviderManager.PositionDataProvider.Query(p => p.ParentId == parentId)
                .OrderBy(p => p.Sort).ThenBy(p => p.IdentityId).Select(Map).ToList();
        }

        /// <summary>
        /// The positions right below the parent, for a signed-in token.
        /// </summary>
        public List<PositionInfo> GetChildPositions(string parentId, string token)
        {
            OrgServiceMgr.AuthenticationService.AuthenticateToken(token);
            return GetChildPositions(parentId);
        }

        public List<PositionInfo> SearchByName(string name)
        {
            return OrgServiceMgr.DataProviderManager.PositionDataProvider.Query(p => p.Name.Contains(name)).Select(Map).ToList();
        }

        /// <summary>
        /// The first count of those SearchByName finds.
        /// </summary>
        public List<PositionInfo> SearchByName(string name, int count)
        {
            return SearchByName(name).Take(count).ToList();
        }

        public PositionInfo Create(string operatorId, PositionCreateInfo info)
        {
            PositionModel parent = GetModel(info.ParentId);
            CheckCode(info.Code, null);
            return CreatePosition(Guid.NewGuid().ToString("N"), parent.DepartmentId, operatorId, info);
        }

        /// <summary>
        /// Writes the position with the given id in the given department.
        /// </summary>
        internal PositionInfo CreatePosition(string positionId, string departmentId, string operatorId, PositionCreateInfo info)
        {
            var model = new PositionModel
            {
                ID = positionId,
                Name = info.Name,
                Code = info.Code,
                Remark = info.Remark,
                Level = info.LevelId,
                EnableTime = info.EnableTime,
                ExpirationTime = info.ExpirationTime,
                ParentId = info.ParentId,
                DepartmentId = departmentId,
                CreatorId = operatorId,
                CreateTime = DateTime.Now
            };
            OrgServiceMgr.DataProviderManager.PositionDataProvider.Insert(model);
            return Map(model);
        }

        public void ChangeInfo(string positionId, string name, string code, string remark, int level)
        {
            PositionModel model = GetModel(positionId);
            model.Name = name;
            model.Code = code;
            model.Remark = remark;
            model.Level = level;
            OrgServiceMgr.DataProviderManager.PositionDataProvider.Update(model);
        }

        /// <summary>
        /// Puts the position under another one; not under itself or a position below it, and the top position
        /// stays where it is.
        /// </summary>
        public void Move(string positionId, string newParentId)
        {
            PositionModel model = GetModel(positionId);
            GetModel(newParentId);
            List<PositionModel> all = OrgServiceMgr.DataProviderManager.PositionDataProvider.Select().ToList();
            var below = new List<string> { positionId };
            for (int i = 0; i < below.Count; i++)
            {
                below.AddRange(all.Where(p => p.ParentId == below[i]).Select(p => p.ID));
            }
            if (string.IsNullOrEmpty(model.ParentId) || below.Contains(newParentId))
            {
                throw new OrganizationException("ex_positionMoveInvalid", "The position can't be moved there.");
            }
            model.ParentId = newParentId;
            OrgServiceMgr.DataProviderManager.PositionDataProvider.Update(model);
        }

        public void Delete(string positionId)
        {
            PositionModel model = GetModel(positionId);
            if (string.IsNullOrEmpty(model.ParentId)
                || OrgServiceMgr.DataProviderManager.PositionDataProvider.QueryCount(p => p.ParentId == positionId) > 0
                || GetUserIdsInPosition(positionId).Count > 0)
            {
                throw new OrganizationException("ex_positionNotEmpty", "The position still has positions or users.");
            }
            OrgServiceMgr.DataProviderManager.PositionDataProvider.Delete(model);
        }

        public List<PositionInfo> GetPositionsOfUser(string userId)
        {
            UserInfo user = OrgServiceMgr.UserService.GetUserById(userId);
            if (user == null)
            {
                throw new AccountNotFoundException();
            }
            List<string> positionIds = ((UserService)OrgServiceMgr.UserService).GetPositionIds(user);
            return OrgServiceMgr.DataProviderManager.PositionDataProvider.Query(p => positionIds.Contains(p.ID)).Select(Map).ToList();
        }

        public List<string> GetUserIdsInPosition(string positionId)
        {
            var providers = OrgServiceMgr.DataProviderManager;
            List<string> userIds = providers.UserPositionDataProvider.Query(p => p.PositionId == positionId).Select(p => p.UserId).ToList();
            userIds.AddRange(providers.UserDataProvider.Query(u => u.MainPositionId == positionId).Select(u => u.ID));
            List<string> logoffIds = providers.UserDataProvider.Query(u => userIds.Contains(u.ID) && u.Status == (int)UserStatus.Logoff).Select(u => u.ID).ToList();
            return userIds.Distinct().Except(logoffIds).ToList();
        }

        public void AddUsersToPosition(string positionId, IEnumerable<string> userIds)
        {
            GetModel(positionId);
            foreach (string userId in userIds)
            {
                if (OrgServiceMgr.DataProviderManager.UserPositionDataProvider.QueryCount(p => p.PositionId == positionId && p.UserId == userId) == 0)
                {
                    OrgServiceMgr.DataProviderManager.UserPositionDataProvider.Insert(new UserPositionModel { UserId = userId, PositionId = positionId });
                }
            }
        }

        /// <summary>
        /// Takes the position from the user; when it is the user's main position, the user is left without one.
        /// </summary>
        public void RemoveUserFromPosition(string positionId, string userId)
        {
            var providers = OrgServiceMgr.DataProviderManager;
            foreach (UserPositionModel userPosition in providers.UserPositionDataProvider.Query(p => p.PositionId == positionId && p.UserId == userId))
            {
                providers.UserPositionDataProvider.Delete(userPosition);
            }
            UserModel user = providers.UserDataProvider.SelectFirstOrDefault(u => u.ID == userId && u.MainPositionId == positionId);
            if (user != null)
            {
                user.MainPositionId = null;
                providers.UserDataProvider.Update(user);
            }
        }

        public PositionInfo GetPositionByCode(string code)
        {
            return string.IsNullOrEmpty(code) ? null : Map(OrgServiceMgr.DataProviderManager.PositionDataProvider.SelectFirstOrDefault(p => p.Code == code));
        }

        /// <summary>
        /// Changes the position's values; an ordinary position may also get another parent.
        /// </summary>
        public void ChangePositionInfo(string operatorId, PositionChangeInfo info)
        {
            PositionModel model = GetModel(info.ID);
            CheckCode(info.Code, info.ID);
            if (info.ParentId != model.ParentId)
            {
                Move(info.ID, info.ParentId);
                model = GetModel(info.ID);
            }
            model.Name = info.Name;
            model.Code = info.Code;
            model.Level = info.LevelId;
            model.Remark = info.Remark;
            model.EnableTime = info.EnableTime;
            model.ExpirationTime = info.ExpirationTime;
            OrgServiceMgr.DataProviderManager.PositionDataProvider.Update(model);
        }

        public void AddUsersToPosition(string operatorId, List<UserPositionInfo> userPositions)
        {
            foreach (var group in userPositions.GroupBy(p => p.PositionId))
            {
                AddUsersToPosition(group.Key, group.Select(p => p.UserId));
            }
        }

        public void RemoveUserFromPosition(string operatorId, string positionId, string[] userIds)
        {
            foreach (string userId in userIds)
            {
                RemoveUserFromPosition(positionId, userId);
            }
        }

        /// <summary>
        /// The positions that lead the position (table LeaderPositionModel).
        /// </summary>
        public List<PositionInfo> GetLeaderPositions(string positionId)
        {
            List<string> leaderIds = OrgServiceMgr.DataProviderManager.LeaderPositionDataProvider.Query(l => l.PositionId == positionId).Select(l => l.LeaderPositionId).ToList();
            return OrgServiceMgr.DataProviderManager.PositionDataProvider.Query(p => leaderIds.Contains(p.ID)).Select(Map).ToList();
        }

        public void AddLeaderPosition(string operatorId, string positionId, string leaderPositionId)
        {
            GetModel(positionId);
            GetModel(leaderPositionId);
            var provider = OrgServiceMgr.DataProviderManager.LeaderPositionDataProvider;
            if (provider.QueryCount(l => l.PositionId == positionId && l.LeaderPositionId == leaderPositionId) == 0)
            {
                provider.Insert(new LeaderPositionModel { PositionId = positionId, LeaderPositionId = leaderPositionId });
            }
        }

        public void RemoveLeaderPosition(string operatorId, string positionId, string leaderPositionId)
        {
            var provider = OrgServiceMgr.DataProviderManager.LeaderPositionDataProvider;
            foreach (LeaderPositionModel leader in provider.Query(l => l.PositionId == positionId && l.LeaderPositionId == leaderPositionId))
            {
                provider.Delete(leader);
            }
        }

        public void RemoveAllLeaderPosition(string operatorId, string positionId)
        {
            foreach (PositionInfo leader in GetLeaderPositions(positionId))
            {
                RemoveLeaderPosition(operatorId, positionId, leader.ID);
            }
        }

        /// <summary>
        /// The position and all below it, as rows of the position sheet (the parent's code for each).
        /// </summary>
        public List<PositionImportInfo> ExportPositions(string positionId)
        {
            List<PositionModel> all = OrgServiceMgr.DataProviderManager.PositionDataProvider.Select().ToList();
            var rows = all.Where(p => p.ID == positionId).ToList();
            for (int i = 0; i < rows.Count; i++)
            {
                rows.AddRange(all.Where(p => p.ParentId == rows[i].ID).OrderBy(p => p.Sort));
            }
            return rows.Select(p => new PositionImportInfo
            {
                ID = p.ID,
                PositionName = p.Name,
                PositionCode = p.Code,
                ParentCode = all.Where(x => x.ID == p.ParentId).Select(x => x.Code).FirstOrDefault(),
                Remark = p.Remark
            }).ToList();
        }

        private void CheckCode(string code, string positionId)
        {
            PositionModel other = string.IsNullOrEmpty(code) ? null
                : OrgServiceMgr.DataProviderManager.PositionDataProvider.SelectFirstOrDefault(p => p.Code == code && p.ID != positionId);
            if (other != null)
            {
                throw new CodeEqualsNameException(other.Name);
            }
        }

        private PositionModel GetModel(string positionId)
        {
            PositionModel model = OrgServiceMgr.DataProviderManager.PositionDataProvider.SelectFirstOrDefault(p => p.ID == positionId);
            if (model == null)
            {
                throw new OrganizationException("ex_positionNotFound", "The position does not exist.");
            }
            return model;
        }

        private PositionInfo Map(PositionModel model)
        {
            if (model == null)
            {
                return null;
            }
            var info = new PositionInfo
            {
                ID = model.ID,
                IdentityId = model.IdentityId,
                Name = model.Name,
                Code = model.Code,
                Remark = model.Remark,
                LevelId = model.Level,
                Sort = model.Sort,
                ParentId = model.ParentId,
                DepartmentId = model.DepartmentId,
                CreatorId = model.CreatorId,
                CreateTime = model.CreateTime,
                EnableTime = model.EnableTime,
                ExpirationTime = model.ExpirationTime
            };
            if (!string.IsNullOrEmpty(model.ParentId))
            {
                PositionModel parent = OrgServiceMgr.DataProviderManager.PositionDataProvider.SelectFirstOrDefault(p => p.ID == model.ParentId);
                if (parent != null)
                {
                    info.ParentIdentityId = parent.IdentityId;
                    info.ParentName = parent.Name;
                }
            }
            DepartmentInfo department = OrgServiceMgr.DepartmentService.GetDepartmentById(model.DepartmentId);
            info.DepartmentIdentityId = department == null ? 0 : department.IdentityId;
            info.PositionType = department != null && department.ManagerPositionId == model.ID ? OrganizationType.PrincipalPosition : OrganizationType.Position;
            return info;
        }

        /// <summary>
        /// The position above the position; null for the top one or an unknown id.
        /// </summary>
        public PositionInfo GetParentPositionByIdentityId(int identityId)
        {
            PositionInfo position = GetPositionByIdentityId(identityId);
            return string.IsNullOrEmpty(position?.ParentId) ? null : GetPositionById(position.ParentId);
        }

        public void DeletePositionById(string operatorId, string positionId)
        {
            Delete(positionId);
        }

        public void MoveUp(string operatorId, string positionId)
        {
            MoveAmongSiblings(positionId, -1);
        }

        public void MoveDown(string operatorId, string positionId)
        {
            MoveAmongSiblings(positionId, 1);
        }

        private void MoveAmongSiblings(string positionId, int step)
        {
            PositionModel model = GetModel(positionId);
            var provider = OrgServiceMgr.DataProviderManager.PositionDataProvider;
            DepartmentService.MoveAmongSiblings(provider, provider.Query(p => p.ParentId == model.ParentId).OrderBy(p => p.Sort).ThenBy(p => p.IdentityId).ToList(),
                p => p.ID == positionId, step, (p, sort) => p.Sort = sort);
        }

        public PositionInfo GetPositionExtByCode(string code)
        {
            PositionInfo position = GetPositionByCode(code);
            if (position != null)
            {
                DepartmentInfo department = OrgServiceMgr.DepartmentService.GetDepartmentById(position.DepartmentId);
                position.DepartmentName = department == null ? null : department.Name;
            }
            return position;
        }

        /// <summary>
        /// The positions a closed account still holds.
        /// </summary>
        public IList<UserPositionInfo> GetPositionsOfLogoffUser(string userId)
        {
            return GetUserPositionsOfUser(userId);
        }

        /// <summary>
        /// Whether all the users hold the position; those who don't are handed back.
        /// </summary>
        public bool IsUserInPosition(string positionId, List<string> userIds, out List<string> errorUserIds)
        {
            List<string> holders = GetUserIdsInPosition(positionId);
            errorUserIds = userIds.Except(holders).ToList();
            return errorUserIds.Count == 0;
        }

        /// <summary>
        /// Moves the users from the position to another one (their main position follows).
        /// </summary>
        public void ChangeUserPosition(string operatorId, string positionId, string changePositionId, List<string> userIds)
        {
            PositionInfo target = GetPositionById(changePositionId);
            foreach (string userId in userIds)
            {
                bool main = OrgServiceMgr.DataProviderManager.UserDataProvider.QueryCount(u => u.ID == userId && u.MainPositionId == positionId) > 0;
                RemoveUserFromPosition(positionId, userId);
                AddUsersToPosition(changePositionId, new[] { userId });
                if (main)
                {
                    UserModel user = OrgServiceMgr.DataProviderManager.UserDataProvider.SelectFirstOrDefault(u => u.ID == userId);
                    user.MainPositionId = changePositionId;
                    user.MainDepartmentId = target.DepartmentId;
                    OrgServiceMgr.DataProviderManager.UserDataProvider.Update(user);
                }
            }
        }

        public List<UserPositionInfo> GetUserPositionsOfUser(string userId)
        {
            UserInfo user = OrgServiceMgr.UserService.GetUserById(userId);
            return GetPositionsOfUser(userId).Select(p => new UserPositionInfo { UserId = userId, PositionId = p.ID, PositionName = p.Name, Main = p.ID == user.MainPositionId }).ToList();
        }

        public IList<PositionImportInfo> ImportPositions(string operatorId, IList<PositionImportInfo> positions)
        {
            foreach (PositionImportInfo row in positions)
            {
                try
                {
                    PositionInfo parent = string.IsNullOrEmpty(row.ParentCode) ? GetTopPosition() : GetPositionByCode(row.ParentCode);
                    if (parent == null)
                    {
                        throw new OrganizationException("ex_positionNotFound", "The parent position does not exist.");
                    }
                    PositionInfo position = GetPositionByCode(row.PositionCode);
                    if (position == null)
                    {
                        Create(operatorId, new PositionCreateInfo { ParentId = parent.ID, Name = row.PositionName, Code = row.PositionCode, Remark = row.Remark });
                    }
                    else
                    {
                        ChangeInfo(position.ID, row.PositionName, row.PositionCode, row.Remark, position.LevelId);
                    }
                    row.Result = ImportExportResult.Succeed;
                }
                catch (OrganizationException ex)
                {
                    row.Result = ImportExportResult.Failed;
                    row.Message = ex.Message;
                }
            }
            return positions;
        }
    }
}
