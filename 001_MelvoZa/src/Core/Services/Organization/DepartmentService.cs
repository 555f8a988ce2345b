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
    /// The departments of the organisation (table DepartmentModel). A department's code, when it has one, is
    /// unique; a department that still holds departments or users can't be deleted.
    /// </summary>
    public class DepartmentService : EDoc2ServiceBase, IDepartmentService, IBaseService
    {
        private OrganizationServiceManager OrgServiceMgr;

        public DepartmentService(OrganizationServiceManager orgServiceMgr)
        {
            OrgServiceMgr = orgServiceMgr;
            Initialize(orgServiceMgr.Instance);
        }

        public DepartmentInfo GetTopDepartment()
        {
            return Map(OrgServiceMgr.DataProviderManager.DepartmentDataProvider.SelectFirstOrDefault(d => d.ParentId == null || d.ParentId == ""));
        }

        /// <summary>
        /// The top department, for a signed-in token.
        /// </summary>
        public DepartmentInfo GetTopDepartment(string token)
        {
            OrgServiceMgr.AuthenticationService.AuthenticateToken(token);
            return GetTopDepartment();
        }

        public DepartmentInfo GetDepartmentById(string departmentId)
        {
            return Map(OrgServiceMgr.DataProviderManager.DepartmentDataProvider.SelectFirstOrDefault(d => d.ID == departmentId));
        }

        public DepartmentInfo GetDepartmentByIdentityId(int identityId)
        {
            return Map(OrgServiceMgr.DataProviderManager.DepartmentDataProvider.SelectByPrimaryKeys(identityId));
        }

        public DepartmentInfo GetDepartmentByCode(string code)
        {
            if (string.IsNullOrEmpty(code))
            {
                return null;
            }
            return Map(OrgServiceMgr.DataProviderManager.DepartmentDataProvider.SelectFirstOrDefault(d => d.Code == code));
        }

        public List<DepartmentInfo> GetChildDepartments(string parentId)
        {
            return OrgServiceMgr.DataProviderManager.DepartmentDataProvider.Query(d => d.ParentId == parentId)
                .OrderBy(d => d.Sort).ThenBy(d => d.IdentityId).Select(Map).ToList();
        }

        /// <summary>
        /// The departments right below the parent, for a signed-in token.
        /// </summary>
        public List<DepartmentInfo> GetChildDepartments(string parentId, string token)
        {
            OrgServiceMgr.AuthenticationService.AuthenticateToken(token);
            return GetChildDepartments(parentId);
        }

        /// <summary>
        /// The department and all the departments below it.
        /// </summary>
        public List<string> GetDepartmentIdsWithChildren(string departmentId)
        {
            List<DepartmentModel> all = OrgServiceMgr.DataProviderManager.DepartmentDataProvider.Select().ToList();
            var ids = new List<string> { departmentId };
            for (int i = 0; i < ids.Count; i++)
            {
                ids.AddRange(all.Where(d => d.ParentId == ids[i]).Select(d => d.ID));
            }
            return ids;
        }

        public List<DepartmentInfo> SearchByName(string name)
        {
            return OrgServiceMgr.DataProviderManager.DepartmentDataProvider.Query(d => d.Name.Contains(name)).Select(Map).ToList();
        }

        /// <summary>
        /// Makes the department under the top department, and its manager position under the position
        /// ManagerPositionInfo.ParentId names.
        /// </summary>
        public DepartmentInfo Create(string operatorId, DepartmentCreateInfo info)
        {
            DepartmentInfo top = GetTopDepartment();
            return Create(operatorId, top == null ? string.Empty : top.ID, info);
        }

        /// <summary>
        /// Makes the department under the parent; the code may not be another department's.
        /// </summary>
        public DepartmentInfo Create(string operatorId, string parentId, DepartmentCreateInfo info)
        {
            CheckCode(info.Code, null);
            return CreateDepartment(Guid.NewGuid().ToString("N"), parentId, operatorId, info);
        }

        /// <summary>
        /// Writes the department with the given id and parent, and its manager position.
        /// </summary>
        internal DepartmentInfo CreateDepartment(string departmentId, string parentId, string operatorId, DepartmentCreateInfo info)
        {
            string managerPositionId = null;
            if (info.ManagerPositionInfo != null)
            {
                managerPositionId = ((PositionService)OrgServiceMgr.PositionService).CreatePosition(Guid.NewGuid().ToString("N"), departmentId, operatorId, info.ManagerPositionInfo).ID;
            }
            var model = new DepartmentModel
            {
                ID = departmentId,
                Name = info.Name,
                Code = info.Code,
                Remark = info.Remark,
                ParentId = parentId,
                ManagerPositionId = managerPositionId,
                CreatorId = operatorId,
                CreateTime = DateTime.Now
            };
            OrgServiceMgr.DataProviderManager.DepartmentDataProvider.Insert(model);
            return Map(model);
        }

        /// <summary>
        /// Changes the department's name, code, remark and place among its siblings.
        /// </summary>
        public void ChangeInfo(string departmentId, string name, string code, string remark, int sort)
        {
            DepartmentModel model = GetModel(departmentId);
            CheckCode(code, departmentId);
            model.Name = name;
            model.Code = code;
            model.Remark = remark;
            model.Sort = sort;
            OrgServiceMgr.DataProviderManager.DepartmentDataProvider.Update(model);
        }

        /// <summary>
        /// Puts the department under another one; not under itself or a department below it, and the top
        /// department stays where it is.
        /// </summary>
        public void Move(string departmentId, string newParentId)
        {
            DepartmentModel model = GetModel(departmentId);
            GetModel(newParentId);
            if (string.IsNullOrEmpty(model.ParentId) || GetDepartmentIdsWithChildren(departmentId).Contains(newParentId))
            {
                throw new OrganizationException("ex_departmentMoveInvalid", "The department can't be moved there.");
            }
            model.ParentId = newParentId;
            OrgServiceMgr.DataProviderManager.DepartmentDataProvider.Update(model);
        }

        /// <summary>
        /// Deletes the department and its manager position; refused while departments or users are in it.
        /// </summary>
        public void Delete(string departmentId)
        {
            DepartmentModel model = GetModel(departmentId);
            var providers = OrgServiceMgr.DataProviderManager;
            if (string.IsNullOrEmpty(model.ParentId)
                || providers.DepartmentDataProvider.QueryCount(d => d.ParentId == departmentId) > 0
                || providers.UserDataProvider.QueryCount(u => u.MainDepartmentId == departmentId && u.Status != (int)UserStatus.Logoff) > 0)
            {
                throw new OrganizationException("ex_departmentNotEmpty", "The department still has departments or users.");
            }
            providers.DepartmentDataProvider.Delete(model);
            if (!string.IsNullOrEmpty(model.ManagerPositionId))
            {
                PositionModel manager = providers.PositionDataProvider.SelectFirstOrDefault(p => p.ID == model.ManagerPositionId);
                if (manager != null)
                {
                    providers.PositionDataProvider.Delete(manager);
                }
            }
        }

        private void CheckCode(string code, string departmentId)
        {
            if (!string.IsNullOrEmpty(code) && OrgServiceMgr.DataProviderManager.DepartmentDataProvider.QueryCount(d => d.Code == code && d.ID != departmentId) > 0)
            {
                throw new OrganizationException("ex_codeRepeat", "The code is already used.");
            }
        }

        private DepartmentModel GetModel(string departmentId)
        {
            DepartmentModel model = OrgServiceMgr.DataProviderManager.DepartmentDataProvider.SelectFirstOrDefault(d => d.ID == departmentId);
            if (model == null)
            {
                throw new OrganizationException("ex_departmentNotFound", "The department does not exist.");
            }
            return model;
        }

        private DepartmentInfo Map(DepartmentModel model)
        {
            if (model == null)
            {
                return null;
            }
            var info = new DepartmentInfo
            {
                ID = model.ID,
                IdentityId = model.IdentityId,
                Name = model.Name,
                Code = model.Code,
                Remark = model.Remark,
                Sort = model.Sort,
                ParentId = model.ParentId,
                ManagerPositionId = model.ManagerPositionId,
                CreatorId = model.CreatorId,
                CreateTime = model.CreateTime
            };
            if (!string.IsNullOrEmpty(model.ParentId))
            {
                DepartmentModel parent = OrgServiceMgr.DataProviderManager.DepartmentDataProvider.SelectFirstOrDefault(d => d.ID == model.ParentId);
                if (parent != null)
                {
                    info.ParentIdentityId = parent.IdentityId;
                    info.ParentName = parent.Name;
                }
            }
            if (!string.IsNullOrEmpty(model.ManagerPositionId))
            {
                PositionModel manager = OrgServiceMgr.DataProviderManager.PositionDataProvider.SelectFirstOrDefault(p => p.ID == model.ManagerPositionId);
                info.ManagerPositionIdentityId = manager == null ? 0 : manager.IdentityId;
            }
            return info;
        }

        public DepartmentInfo GetParentDepartmentByIdentityId(int identityId)
        {
            throw new NotImplementedException();
        }
    }
}
