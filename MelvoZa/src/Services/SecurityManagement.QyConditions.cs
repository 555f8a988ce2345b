using System.Collections.Generic;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MelvoZa.Security;

namespace MelvoZa.Services
{
    /// <summary>
    /// The folders' conditional permissions (tables DmsFolderQyStrategy, DmsQyCondition): any signed-in user reads
    /// them; who holds every permission on the folder (the administrator, its creator) sets them.
    /// </summary>
    public partial class SecurityManagement
    {
        public int SetFolderQySecurityStrategy(string token, FolderQySecurityStrategy strategy)
        {
            int result = CheckFolderOwner(token, strategy.FolderId);
            if (result == (int)EDocErrorCode.Success)
            {
                var provider = _instance.DataProviderManager.DmsFolderQyStrategyDataProvider;
                DmsFolderQyStrategyDataEntity stored = provider.SelectByPrimaryKeys(strategy.FolderId);
                var entity = stored ?? new DmsFolderQyStrategyDataEntity { FolderId = strategy.FolderId };
                entity.Enabled = strategy.Enabled;
                entity.EnabledupSvrFile = strategy.EnabledupSvrFile;
                if (stored == null)
                {
                    provider.Insert(entity);
                }
                else
                {
                    provider.Update(entity);
                }
            }
            return result;
        }

        /// <summary>
        /// The folder's strategy; a folder without one has a strategy that is off.
        /// </summary>
        public int GetFolderQyStrategy(string token, int folderId, out FolderQySecurityStrategy strategy)
        {
            DmsFolderQyStrategyDataEntity stored = _instance.DataProviderManager.DmsFolderQyStrategyDataProvider.SelectByPrimaryKeys(folderId);
            strategy = new FolderQySecurityStrategy { FolderId = folderId, Enabled = stored != null && stored.Enabled, EnabledupSvrFile = stored != null && stored.EnabledupSvrFile };
            return _instance.OrgnizationManagement.GetCurrentUserInfo(token, out Dto.Org.UserInfo user);
        }

        /// <summary>
        /// Adds (ConditionId 0) or changes the condition.
        /// </summary>
        public int SetQyCondition(string token, SecQyCondition condition)
        {
            int result = CheckFolderOwner(token, condition.FolderId);
            var provider = _instance.DataProviderManager.DmsQyConditionDataProvider;
            DmsQyConditionDataEntity stored = condition.ConditionId == 0 ? null : provider.SelectByPrimaryKeys(condition.ConditionId);
            if (result == (int)EDocErrorCode.Success && condition.ConditionId != 0 && stored == null)
            {
                result = (int)EDocErrorCode.Unsuccessful;
            }
            if (result == (int)EDocErrorCode.Success)
            {
                DmsQyConditionDataEntity entity = Copy(condition, stored ?? new DmsQyConditionDataEntity());
                if (stored == null)
                {
                    provider.Insert(entity);
                }
                else
                {
                    provider.Update(entity);
                }
            }
            return result;
        }

        public int GetQyCondition(string token, int folderId, out List<SecQyCondition> conditions)
        {
            conditions = _instance.DataProviderManager.DmsQyConditionDataProvider.Query(c => c.FolderId == folderId).OrderBy(c => c.ConditionId).Select(c => Copy(c, new SecQyCondition())).ToList();
            return _instance.OrgnizationManagement.GetCurrentUserInfo(token, out Dto.Org.UserInfo user);
        }

        public int DeleteQyConditionByFolderId(string token, int folderId)
        {
            int result = CheckFolderOwner(token, folderId);
            if (result == (int)EDocErrorCode.Success)
            {
                _instance.DataProviderManager.DmsQyConditionDataProvider.Query(c => c.FolderId == folderId).ToList().ForEach(c => _instance.DataProviderManager.DmsQyConditionDataProvider.Delete(c));
            }
            return result;
        }

        public int DeleteQyConditionById(string token, int conditionId)
        {
            DmsQyConditionDataEntity stored = _instance.DataProviderManager.DmsQyConditionDataProvider.SelectByPrimaryKeys(conditionId);
            int result = stored == null ? (int)EDocErrorCode.Unsuccessful : CheckFolderOwner(token, stored.FolderId);
            if (result == (int)EDocErrorCode.Success)
            {
                _instance.DataProviderManager.DmsQyConditionDataProvider.Delete(stored);
            }
            return result;
        }

        private int CheckFolderOwner(string token, int folderId)
        {
            int result = _instance.DocumentManagement.GetFolderUserPermission(token, folderId, out int permission);
            return result == (int)EDocErrorCode.Success && permission != -1 ? EDoc2WebCode.DS_AccessDenyed : result;
        }

        /// <summary>
        /// Copies the properties of a condition that the target has by name.
        /// </summary>
        private static T Copy<T>(object source, T target)
        {
            foreach (var property in typeof(T).GetProperties().Where(p => p.CanWrite))
            {
                var from = source.GetType().GetProperty(property.Name);
                if (from != null)
                {
                    property.SetValue(target, from.GetValue(source));
                }
            }
            return target;
        }
    }
}
