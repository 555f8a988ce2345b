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
        /// The first count of those SearchByName finds.
        /// </summary>
        public List<DepartmentInfo> SearchByName(string name, int count)
        {
            return SearchByName(name).Take(count).ToList();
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

        /// <summary>
        /// The department above the department; null for the top one or an unknown id.
        /// </summary>
        public DepartmentInfo GetParentDepartmentByIdentityId(int identityId)
        {
            DepartmentInfo department = GetDepartmentByIdentityId(identityId);
            return string.IsNullOrEmpty(department?.ParentId) ? null : GetDepartmentById(department.ParentId);
        }

        public IList<DepartmentImportInfo> ExportDepartments(string departmentId)
        {
            var providers = OrgServiceMgr.DataProviderManager;
            List<DepartmentModel> all = providers.DepartmentDataProvider.Select().ToList();
            List<PositionModel> managers = providers.PositionDataProvider.Select().ToList();
            var rows = all.Where(d => d.ID == departmentId).ToList();
            for (int i = 0; i < rows.Count; i++)
            {
                rows.AddRange(all.Where(d => d.ParentId == rows[i].ID).OrderBy(d => d.Sort).ThenBy(d => d.IdentityId));
            }
            return rows.Select(d => new DepartmentImportInfo
            {
                ID = d.ID,
                ParentId = d.ID == departmentId ? null : d.ParentId,
                DepartmentPath = string.Join("\\", GetDepartmentPath(all, d)),
                DepartmentName = d.Name,
                DepartmentCode = d.Code ?? string.Empty,
                ParentCode = all.Where(x => x.ID == d.ParentId).Select(x => x.Code).FirstOrDefault() ?? string.Empty,
                ManagerPositionName = managers.Where(p => p.ID == d.ManagerPositionId).Select(p => p.Name).FirstOrDefault(),
                ManagerPositionCode = managers.Where(p => p.ID == d.ManagerPositionId).Select(p => p.Code).FirstOrDefault(),
                Remark = d.Remark
            }).ToList();
        }

        private static List<string> GetDepartmentPath(List<DepartmentModel> all, DepartmentModel department)
        {
            var path = new List<string>();
            for (DepartmentModel d = department; d != null; d = all.FirstOrDefault(x => x.ID == d.ParentId))
            {
                path.Insert(0, d.ID);
            }
            return path;
        }

        public IList<DepartmentImportInfo> ImportDepartments(string operatorId, IList<DepartmentImportInfo> departments)
        {
            foreach (DepartmentImportInfo row in departments)
            {
                try
                {
                    DepartmentInfo parent = string.IsNullOrEmpty(row.ParentCode) ? GetTopDepartment() : GetDepartmentByCode(row.ParentCode);
                    if (parent == null)
                    {
                        throw new OrganizationException("ex_departmentNotFound", "The parent department does not exist.");
                    }
                    DepartmentInfo department = GetDepartmentByCode(row.DepartmentCode);
                    if (department == null)
                    {
                        PositionInfo parentManager = string.IsNullOrEmpty(parent.ManagerPositionId) ? OrgServiceMgr.PositionService.GetTopPosition() : OrgServiceMgr.PositionService.GetPositionById(parent.ManagerPositionId);
                        Create(operatorId, parent.ID, new DepartmentCreateInfo
                        {
                            Name = row.DepartmentName,
                            Code = row.DepartmentCode,
                            Remark = row.Remark,
                            ManagerPositionInfo = new PositionCreateInfo { Name = row.ManagerPositionName, Code = row.ManagerPositionCode, ParentId = parentManager == null ? null : parentManager.ID }
                        });
                    }
                    else
                    {
                        ChangeInfo(department.ID, row.DepartmentName, row.DepartmentCode, row.Remark, department.Sort);
                        if (department.ParentId != parent.ID && !string.IsNullOrEmpty(department.ParentId))
                        {
                            Move(department.ID, parent.ID);
                        }
                    }
                    row.Result = ImportExportResult.Succeed;
                }
                catch (OrganizationException ex)
                {
                    row.Result = ImportExportResult.Failed;
                    row.Message = ex.Message;
                }
            }
            return departments;
        }

        public void DeleteDepartmentById(string operatorId, string departmentId)
        {
            Delete(departmentId);
        }

        public void MoveUp(string operatorId, string departmentId)
        {
            DepartmentModel model = GetModel(departmentId);
            MoveAmongSiblings(OrgServiceMgr.DataProviderManager.DepartmentDataProvider, OrgServiceMgr.DataProviderManager.DepartmentDataProvider.Query(d => d.ParentId == model.ParentId)
                .OrderBy(d => d.Sort).ThenBy(d => d.IdentityId).ToList(), d => d.ID == departmentId, -1, (d, sort) => d.Sort = sort);
        }

        public void MoveDown(string operatorId, string departmentId)
        {
            DepartmentModel model = GetModel(departmentId);
            MoveAmongSiblings(OrgServiceMgr.DataProviderManager.DepartmentDataProvider, OrgServiceMgr.DataProviderManager.DepartmentDataProvider.Query(d => d.ParentId == model.ParentId)
                .OrderBy(d => d.Sort).ThenBy(d => d.IdentityId).ToList(), d => d.ID == departmentId, 1, (d, sort) => d.Sort = sort);
        }

        /// <summary>
        /// Numbers the siblings in their order, with the one chosen swapped with its neighbour step places away;
        /// the first can't go up nor the last down.
        /// </summary>
        internal static void MoveAmongSiblings<T>(MelvoZa.Data.DataProviderBase<T> provider, List<T> siblings, Func<T, bool> chosen, int step, Action<T, int> setSort) where T : class
        {
            int index = siblings.FindIndex(x => chosen(x));
            if (index + step < 0 || index + step >= siblings.Count)
            {
                throw new OrganizationException("ex_cannotMove", "It can't be moved further.");
            }
            T other = siblings[index + step];
            siblings[index + step] = siblings[index];
            siblings[index] = other;
            for (int i = 0; i < siblings.Count; i++)
            {
                setSort(siblings[i], i);
                provider.Update(siblings[i]);
            }
        }
    }
}
