using System;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MelvoZa.Document;
using MelvoZa.Dto.Org;
using MelvoZa.PermCtrl.DocPerm;
using MelvoZa.Report.Executor;
using Newtonsoft.Json;

namespace MelvoZa.Report
{
    /// <summary>
    /// The reports that the report service builds whole, as text in the user's language: the permission reports of a
    /// folder and the folders below it, as JSON rows. Each report built is kept (table DmsReport) with its kind
    /// (1 folder permissions, 2 folder members by permission set, 3 users' permissions), its state and who asked for it.
    /// </summary>
    public class ReportManagement
    {
        /// <summary>
        /// The state of a report that is built.
        /// </summary>
        public const int Finished = 2;

        private readonly IEDoc2Instance instance;

        public ReportManagement(IEDoc2Instance instance)
        {
            this.instance = instance;
        }

        /// <summary>
        /// The permissions given on the folders below the folder, down to recursive levels, of the set permCateId
        /// (all for 0 or less): one row per member and folder.
        /// </summary>
        public int FolderPermission1(string token, int folderId, int permCateId, int recursive, string language, out string data)
        {
            data = null;
            int result = Folders(token, folderId, recursive, false, out List<Tuple<int, string>> folders);
            if (result != (int)EDocErrorCode.Success)
            {
                return result;
            }
            instance.EDoc2Managers.PermCategoryManager.GetPermCategoryList(1, language, out List<PermCategory> categories);
            var rows = new List<RptFolderPermGetCurFolderPermissionResultViewModel>();
            foreach (Tuple<int, string> folder in folders)
            {
                instance.EDoc2FolderManagement.GetAllPermissionEntryList(token, folder.Item1, out List<IDocPermissionEntry> entries, out _);
                rows.AddRange(entries.Where(e => permCateId <= 0 || e.PermCateId == permCateId).Select(e => new RptFolderPermGetCurFolderPermissionResultViewModel
                {
                    DirPath = folder.Item2,
                    PermisionId = e.PermCateId,
                    PermisionName = categories.FirstOrDefault(c => c.CateId == e.PermCateId)?.Name,
                    MemberName = e.MemberName,
                    MemberType = e.MemberType.ToString(),
                    UserName = UserNamesOfMember(e.MemberType, e.MemberId),
                    StartTime = Day(e.StartTime),
                    ExpiredTime = Day(e.ExpiredTime),
                    ValidTime = ValidDays(e.StartTime, e.ExpiredTime)
                }));
            }
            data = Keep(token, 1, rows);
            return result;
        }

        /// <summary>
        /// The folder and the folders below it, down to recursive levels: by folder, who holds each permission set.
        /// </summary>
        public int FolderPermission2(string token, int folderId, int recursive, string language, out string data)
        {
            data = null;
            int result = Folders(token, folderId, recursive, true, out List<Tuple<int, string>> folders);
            if (result != (int)EDocErrorCode.Success)
            {
                return result;
            }
            instance.EDoc2Managers.PermCategoryManager.GetPermCategoryList(1, language, out List<PermCategory> categories);
            var rows = new List<RptFolderPermGetCurFolderPermissionWithDetailViewModel>();
            foreach (Tuple<int, string> folder in folders)
            {
                instance.EDoc2FolderManagement.GetAllPermissionEntryList(token, folder.Item1, out List<IDocPermissionEntry> entries, out List<IDocPermissionEntry> inherited);
                rows.Add(new RptFolderPermGetCurFolderPermissionWithDetailViewModel
                {
                    FolderPath = folder.Item2,
                    FolderPagerModelList = categories.Select(c => new PPToP_viewmodel
                    {
                        PerimCateId = c.CateId,
                        personNames = string.Join(",", entries.Concat(inherited).Where(e => e.PermCateId == c.CateId).Select(e => e.MemberName))
                    }).ToList()
                });
            }
            data = Keep(token, 2, rows);
            return result;
        }

        /// <summary>
        /// The permission that each user (of userIds, or else of the department deptId and below it) holds on the folder
        /// and the folders below it, down to recursive levels, as the set it matches (of permCateId only, if given).
        /// </summary>
        public int UserMenuPermission(string token, int folderId, int deptId, int permCateId, int recursive, int[] userIds, out string data, string language)
        {
            data = null;
            int result = Folders(token, folderId, recursive, true, out List<Tuple<int, string>> folders);
            if (result != (int)EDocErrorCode.Success)
            {
                return result;
            }
            List<UserInfo> users;
            if (userIds != null)
            {
                users = userIds.Select(id => { instance.OrgnizationManagement.GetUserByIdentityId(id, out UserInfo user); return user; }).Where(u => u != null).ToList();
            }
            else
            {
                instance.OrgnizationManagement.GetChildUsersInDepartment(deptId, true, out users);
            }
            instance.EDoc2Managers.PermCategoryManager.GetPermCategoryList(1, language, out List<PermCategory> categories);
            var rows = new List<RptFolderPermGetCurFolderPermissionResultViewModel>();
            foreach (UserInfo user in users ?? new List<UserInfo>())
            {
                foreach (Tuple<int, string> folder in folders)
                {
                    instance.DocumentManagement.GetPermEntryInfoByUserId(token, folder.Item1, user.IdentityId, out int perm, out int permFolders, out int permFiles, out int permFileVers, out DateTime begin, out DateTime end);
                    PermCategory category = categories.FirstOrDefault(c => c.Perm == perm && c.PermFolders == permFolders && c.PermFiles == permFiles && c.PermFileVers == permFileVers);
                    if ((perm | permFolders | permFiles | permFileVers) == 0 || (permCateId > 0 && category?.CateId != permCateId))
                    {
                        continue;
                    }
                    rows.Add(new RptFolderPermGetCurFolderPermissionResultViewModel
                    {
                        DirPath = folder.Item2,
                        PermisionId = category?.CateId ?? 0,
                        PermisionName = category?.Name,
                        UserName = user.Name,
                        StartTime = Day(begin),
                        ExpiredTime = Day(end),
                        ValidTime = ValidDays(begin, end)
                    });
                }
            }
            data = Keep(token, 3, rows);
            return result;
        }

        /// <summary>
        /// One page (from 1) of the reports built, of the kind reportType, the state status and the user operationId
        /// (each for any when 0 or less), newest first.
        /// </summary>
        public int GetReportList(string token, int reportType, int status, int operationId, int pageSize, int pageIndex, out int totalNumber, out List<Dictionary<string, object>> reports)
        {
            totalNumber = 0;
            reports = new List<Dictionary<string, object>>();
            int result = instance.OrgnizationManagement.GetCurrentUserInfo(token, out UserInfo user);
            if (result != (int)EDocErrorCode.Success)
            {
                return result;
            }
            List<DmsReportDataEntity> found = instance.DataProviderManager.DmsReportDataProvider.Query(r => (reportType <= 0 || r.ReportType == reportType) && (status <= 0 || r.Status == status) && (operationId <= 0 || r.OperationId == operationId))
                .OrderByDescending(r => r.ReportId).ToList();
            totalNumber = found.Count;
            reports = found.Skip((Math.Max(1, pageIndex) - 1) * pageSize).Take(pageSize).Select(r => new Dictionary<string, object>
            {
                { "reportId", r.ReportId }, { "taskId", r.TaskId }, { "reportType", r.ReportType }, { "status", r.Status }, { "operationId", r.OperationId }, { "createTime", r.CreateTime }
            }).ToList();
            return result;
        }

        public int DeleteReport(string token, int reportId)
        {
            int result = instance.OrgnizationManagement.GetCurrentUserInfo(token, out UserInfo user);
            if (result == (int)EDocErrorCode.Success)
            {
                result = instance.DataProviderManager.DmsReportDataProvider.DeleteByPrimaryKeys(reportId) > 0 ? result : (int)EDocErrorCode.Unsuccessful;
            }
            return result;
        }

        /// <summary>
        /// The state of the report of the task, as JSON (taskId, status, and its rows once it is built); null for an
        /// unknown task.
        /// </summary>
        public int GetReportProgress(string token, string taskId, out string callBack)
        {
            DmsReportDataEntity report = instance.DataProviderManager.DmsReportDataProvider.SelectFirstOrDefault(r => r.TaskId == taskId);
            callBack = report == null ? null : JsonConvert.SerializeObject(new { taskId = report.TaskId, status = report.Status, data = report.Data });
            return report == null ? (int)EDocErrorCode.Unsuccessful : (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// The names of the users the member of a permission stands for (the user; the users of the department, below it
        /// too, of the position or of the group), joined by ','.
        /// </summary>
        public string UserNamesOfMember(int memberType, int memberId)
        {
            return string.Join(",", ((Services.DocumentManagement)instance.DocumentManagement).MemberUsers(memberId + "," + memberType).Select(u => u.Name));
        }

        /// <summary>
        /// The folder (if withTop) and the folders below it down to recursive levels, each with its path from the folder:
        /// "..\" and the folder's name, then the names below it.
        /// </summary>
        private int Folders(string token, int folderId, int recursive, bool withTop, out List<Tuple<int, string>> folders)
        {
            folders = new List<Tuple<int, string>>();
            int result = instance.DocumentManagement.GetFolderById(token, folderId, out IEDoc2Folder top);
            if (result != (int)EDocErrorCode.Success || top == null)
            {
                return result == (int)EDocErrorCode.Success ? EDoc2WebCode.DS_FolderNotFound : result;
            }
            instance.EDoc2FolderManagement.GetFolderNamePath(top.FolderPath, out string topPath);
            string prefix = "..\\" + top.FolderName;
            if (withTop)
            {
                folders.Add(Tuple.Create(top.FolderId, prefix));
            }
            instance.EDoc2Managers.EDoc2FolderOperationManager.GetFolderChildsByDepth(folderId, recursive, out List<DmsFolderDataEntity> children);
            foreach (DmsFolderDataEntity child in children)
            {
                instance.EDoc2FolderManagement.GetFolderNamePath(child.FolderPath, out string path);
                folders.Add(Tuple.Create(child.FolderId, prefix + path.Substring(Math.Min(topPath.Length, path.Length))));
            }
            return result;
        }

        /// <summary>
        /// Keeps the report built for the user of the token; answers its rows as JSON.
        /// </summary>
        private string Keep(string token, int reportType, object rows)
        {
            string data = JsonConvert.SerializeObject(rows);
            instance.DataProviderManager.DmsReportDataProvider.Insert(new DmsReportDataEntity
            {
                TaskId = Guid.NewGuid().ToString("N"),
                ReportType = reportType,
                Status = Finished,
                OperationId = instance.OrgnizationManagement.GetCurrentUserIdentityId(token),
                CreateTime = DateTime.Now,
                Data = data
            });
            return data;
        }

        private static string Day(DateTime time)
        {
            return time == DateTime.MinValue || time.Date == DateTime.MaxValue.Date ? "" : time.ToString("yyyy-MM-dd");
        }

        /// <summary>
        /// The days from start to expiry; empty for a permission without both.
        /// </summary>
        private static string ValidDays(DateTime start, DateTime expired)
        {
            return Day(start) == "" || Day(expired) == "" ? "" : (expired - start).Days.ToString();
        }
    }
}
