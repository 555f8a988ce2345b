/*
 * Reads and maintains group categories through the GroupCategoryDataProvider reached via
 * OrgServiceMgr, mapping each stored model to a GroupCategoryInfo. Lookups return a mapped result
 * or null. Delete, create and change write through the provider and then record an entry with
 * OptLogManager. Categories of type GroupCategoryType.System cannot be deleted or changed, and a
 * Code already held by another category is rejected on create and change. OrgServiceMgr is set
 * only by the one-argument constructor, so the service methods need an instance built that way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using MelvoZa.Api.Services.Organization;
using MelvoZa.Common.Cache;
using MelvoZa.Data.DataEntities;
using MelvoZa.Dto.Org;
using MelvoZa.Dto.Org.Exceptions;
using MelvoZa.Services;

namespace MelvoZa.Core.Services.Organization
{
    public class GroupCategoryService : EDoc2ServiceBase, IGroupCategoryService, IBaseService
    {
        private OrganizationServiceManager OrgServiceMgr;
        private EDoc2CacheManager groupCacheManager = new EDoc2CacheManager(new CacheConfig
        {
            CacheName = "groupCacheManager",
            EnableCSC = true
        });

        public GroupCategoryService()
        {

        }

        public GroupCategoryService(OrganizationServiceManager orgServiceMgr)
        {
            OrgServiceMgr = orgServiceMgr;
        }

        /// <summary>
        /// 获取组信息(无权限控制)
        /// </summary>
        public IList<GroupCategoryInfo> GetGroupCategorys()
        {
            // Maps every stored row and then sorts by Name with the default string ordering, so
            // the list order does not depend on storage order.
            return OrgServiceMgr.DataProviderManager.GroupCategoryDataProvider.Select()
                                                                              .Select(x => MapGroupCategoryInfo(x))
                                                                              .OrderBy(x => x.Name)
                                                                              .ToList();

        }

        /// <summary>
        /// Returns null for a null model. IsSystem is true only when CategoryType equals 2, while
        /// CategoryType itself is copied unchanged.
        /// </summary>
        private static GroupCategoryInfo MapGroupCategoryInfo(GroupCategoryModel model)
        {
            if (model == null)
            {
                return null;
            }
            return new GroupCategoryInfo
            {
                Code = model.Code,
                Remark = model.Remark,
                ID = model.ID,
                Name = model.Name,
                CreateTime = model.CreateTime,
                IsSystem = model.CategoryType == 2,
                CategoryType = model.CategoryType,
                Creator = model.Creator,
                ParentId = model.ParentId
            };
        }

        /// <summary>
        /// 获取组信息(无权限控制)
        /// </summary>
        public GroupCategoryInfo GetGroupCategoryById(int groupCategoryId)
        {
            GroupCategoryModel model = OrgServiceMgr.DataProviderManager.GroupCategoryDataProvider.SelectFirstOrDefault(t => t.ID == groupCategoryId);
            if (model != null)
            {
                return MapGroupCategoryInfo(model);
            }
            return null;
        }

        public GroupCategoryInfo GetGroupCategoryByCreatorId(string creatorId)
        {
            // Matches on creator only among rows whose CategoryType is 3, and returns the first
            // such row or null.
            GroupCategoryModel model = OrgServiceMgr.DataProviderManager.GroupCategoryDataProvider.SelectFirstOrDefault(t => t.Creator == creatorId && t.CategoryType == 3);
            if (model != null)
            {
                return MapGroupCategoryInfo(model);
            }
            return null;
        }

       
        /// <summary>
        /// 删除组 
        /// </summary>
        public void DeleteGroupCategoryById(string operationUserId, int groupCategoryId)
        {
            // The model is used without a null check, so the id must exist. The system-type check
            // runs before anything is removed, so a rejected call leaves the store untouched.
            GroupCategoryModel model = OrgServiceMgr.DataProviderManager.GroupCategoryDataProvider.Select(groupCategoryId);
            if (model.CategoryType == (int)GroupCategoryType.System)
            {
                throw new SystemGroupDeleteException();
            }
            // The category and its group members are removed in one provider call. The log entry
            // uses the name read before deletion.
            OrgServiceMgr.DataProviderManager.GroupCategoryDataProvider.DeleteGroupCategoryAndGroupMember(groupCategoryId);
            OrgServiceMgr.OptLogManager.GroupManager_Deleted(operationUserId, model.Name);
        }

        /// <summary>
        /// 添加组
        /// </summary>
        public GroupCategoryInfo Create(string operationUserId, GroupCategoryCreateInfo createInfo)
        {
            // Uniqueness of Code is checked by a separate read before the insert. The exception
            // carries the name of the category that already holds the code.
            GroupCategoryModel checkGroup = OrgServiceMgr.DataProviderManager.GroupCategoryDataProvider.SelectFirstOrDefault(x => x.Code == createInfo.Code);
            if (null != checkGroup)
            {
                throw new CodeRepeatException(checkGroup.Name);
            }
            // CreateTime is local server time and Creator is the operating user. No ID is set
            // here.
            GroupCategoryModel group = new GroupCategoryModel
            {
                Code = createInfo.Code,
                CategoryType = createInfo.CategoryType,
                Name = createInfo.Name,
                Remark = createInfo.Remark,
                CreateTime = DateTime.Now,
                Creator = operationUserId,
                ParentId = createInfo.ParentId
            };
            OrgServiceMgr.DataProviderManager.GroupCategoryDataProvider.Create(group);
            OrgServiceMgr.OptLogManager.GroupCategoryManager_Created(operationUserId, createInfo);
            // The result is mapped from the same model object passed to Create, so its ID reflects
            // whatever value the provider left on that object.
            return MapGroupCategoryInfo(group);
        }

        public void ChangeGroupCategoryInfo(string operationUserId, GroupCategoryChangeInfo changeInfo)
        {
            // Both reads happen before any check. The system check then uses the stored type, not
            // anything in changeInfo.
            GroupCategoryModel group = OrgServiceMgr.DataProviderManager.GroupCategoryDataProvider.Select(changeInfo.ID);
            GroupCategoryModel checkGroup = OrgServiceMgr.DataProviderManager.GroupCategoryDataProvider.SelectFirstOrDefault(x => x.Code == changeInfo.Code);
            if (group.CategoryType == (int)GroupCategoryType.System)
            {
                throw new SystemGroupCannotModifyException();
            }
            // A match with the same ID means the category is keeping its own code. For example,
            // changing category 5 while keeping code "A" finds ID 5 and passes, while finding ID 8
            // with code "A" throws.
            if (null != checkGroup && checkGroup.ID != group.ID)
            {
                throw new CodeRepeatException(checkGroup.Name);
            }
            changeGroupCategory(group, changeInfo);
            OrgServiceMgr.OptLogManager.GroupCategory_Modifyed(operationUserId, changeInfo);
        }

        /// <summary>
        /// Overwrites only Code, Name and Remark on the given model and saves it. It performs
        /// neither the system-type nor the code check, so those rules hold only when it is reached
        /// through ChangeGroupCategoryInfo.
        /// </summary>
        public void changeGroupCategory(GroupCategoryModel group, GroupCategoryChangeInfo changeInfo)
        {
            group.Code = changeInfo.Code;
            group.Name = changeInfo.Name;
            group.Remark = changeInfo.Remark;
            OrgServiceMgr.DataProviderManager.GroupCategoryDataProvider.Update(group);
        }
    }
}
