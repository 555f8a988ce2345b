/*
 * Request handlers that read paging, date-range and filter values from the posted form, call
 * document, organisation and data-provider services, and write what they get into the caller's
 * result dictionary under keys such as "data", "result", "totalCount" or "folderList". Several
 * handlers start two or four Tasks against data providers, block on Task.WaitAll, then shape the
 * captured counts into anonymous objects. The two range-list handlers share AddFolderToDict to
 * turn folder entities into row dictionaries. Where "result" is set, it is set to 0 only after the
 * work finishes, so an exception leaves it unset.
 */
using MelvoZa.AppService;
using MelvoZa.Data.DataEntities;
using MelvoZa.Dto.Org;
using MelvoZa.Package.Log;
using MelvoZa.Website.Core.Utils;
using MelvoZa.Website.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace MelvoZa.Website.WebControls
{
    public class StatisticsManager : RichClientControl
    {
        /// <summary>
        /// 获取文档类型统计
        /// </summary>
        /// <param name="result"></param>
        protected void GetFileTypeStatistics(Dictionary<string, object> result)
        {
            // These four values come straight from the form with no fallback defaults, unlike the
            // later handlers that go through PageHelper or RequestExtend.
            int parentId = Convert.ToInt32(Context.Request.Form["folderId"]);
            int pageNum = Convert.ToInt32(Context.Request.Form["pageNum"]);
            int pageSize = Convert.ToInt32(Context.Request.Form["pageSize"]);
            Boolean isContainChildFolder = Convert.ToBoolean(Context.Request.Form["isContainChildFolder"]);
            var token = WebsiteUtility.CurrentUserToken;
            List<MelvoZa.Document.IFileTypeStatisticsEntity> listTypeStatistics;
            int totalCount=0;
            // Both the total and the list come back through out parameters, and the list is stored
            // in the result as returned, with no reshaping.
            WebsiteUtility.Instance.DocumentManagement.GetFileTypeStatistics(token, isContainChildFolder, parentId, pageNum,pageSize, out totalCount, out listTypeStatistics);
            result["listTypeStatistics"] = listTypeStatistics;
            result["totalCount"] = totalCount;
        }

        /// <summary>
        /// 统计登录(签章)客户端
        /// </summary>
        /// <param name="result"></param>
        public void GetDalySignLogStatistics(Dictionary<string, object> result)
        {
            //结果集中
            DateTime begtime = PageHelper.GetFormValue("begTime", DateTime.Parse(DateTime.Now.AddDays(-4).ToShortDateString()));
            // Round-tripping through ToShortDateString and DateTime.Parse drops the time of day,
            // so a call at any moment on day D defaults to a window from midnight of D-4 to
            // midnight of D+1, covering five whole days including D.
            DateTime endtime = PageHelper.GetFormValue("endTime", DateTime.Parse(DateTime.Now.AddDays(1).ToShortDateString()));
            string clientTypeStr = PageHelper.GetFormValue("clientType", "0,128,256");

            // RemoveEmptyEntries turns "0,,128," into [0,128], and int.Parse throws on any
            // non-numeric entry before the query runs.
            int[] clientTypeArray = clientTypeStr.Split(",", StringSplitOptions.RemoveEmptyEntries).Select(c => int.Parse(c)).ToArray();

            //查询
            IList<UserLoginCountInfo> result_Data;
            // The aggregate rows come back through the out parameter, and "result" is only set to
            // 0 once this call returns.
            WebsiteUtility.Instance.OrgnizationManagement.FindClientTypeUsersAggereate(begtime, endtime, clientTypeArray, out result_Data);
            result["result"] = 0;
            result["data"] = result_Data;
        }

        /// <summary>
        /// 获取权限统计数据
        /// </summary>
        /// <param name="result"></param>
        public void GetPermissionStatistics(Dictionary<string, object> result)
        {
            // The lambdas below replace these captured dictionaries, so read them only after
            // Task.WaitAll, which also rethrows any provider exception as an AggregateException.
            Dictionary<int, int> docTypePermission = new Dictionary<int, int>();
            Dictionary<int, int> memberTypePermission = new Dictionary<int, int>();
            // The tasks are created unstarted and then started explicitly, so both permission
            // count queries run at the same time on the thread pool.
            Task task = new Task(() =>
            {
                docTypePermission = WebsiteUtility.Instance.DataProviderManager.DmsDocPermissionDataProvider.GetCountInfoOfDocType();
            });
            task.Start();
            Task task2 = new Task(() =>
            {
                memberTypePermission = WebsiteUtility.Instance.DataProviderManager.DmsDocPermissionDataProvider.GetCountInfoOfMemberType();
            });
            task2.Start();
            Task.WaitAll(new Task[] { task, task2 });
            //统计在线用户
            int onLineUser = WebsiteUtility.Instance.EDoc2Managers.SignedInUserManager.GetOnlineUserToke().Count;

            // FirstOrDefault on a dictionary yields a default pair when the key is missing, so an
            // absent org type reports 0. userCount and groupCount read the doc-type counts, and
            // the docTypeWith* fields read the member-type counts.
            result["data"] = new
            {
                userCount = docTypePermission.FirstOrDefault(d => d.Key == (int)OrgType.User).Value,
                groupCount = docTypePermission.FirstOrDefault(d => d.Key == (int)OrgType.Group).Value,
                docTypeWithUserCount = memberTypePermission.FirstOrDefault(d => d.Key == (int)(OrgType.User)).Value,
                docTypeWithGroupCount = memberTypePermission.FirstOrDefault(d => d.Key == (int)(OrgType.Group)).Value,
                docTypeWithSystemCount = memberTypePermission.FirstOrDefault(d => d.Key == (int)OrgType.System).Value,
                docTypeWithRoleCount = memberTypePermission.FirstOrDefault(d => d.Key == (int)OrgType.Role).Value,
            };
            result["result"] = 0;
        }

        /// <summary>
        /// 获取文件统计
        /// </summary>
        /// <param name="result"></param>
        public void GetFolderFileStatiscs(Dictionary<string, object> result)
        {
            // Keys are the deletion flag and values are row counts. The tasks reassign these
            // dictionaries, and the code reads them only after WaitAll.
            Dictionary<bool, int> folderCount = new Dictionary<bool, int>();
            Dictionary<bool, int> fileCount = new Dictionary<bool, int>();
            Task task2 = new Task(() =>
            {
                fileCount = WebsiteUtility.Instance.DataProviderManager.DmsFileDataProvider.GetCountInfoOfIsDelete();
            });
            task2.Start();
            Task task = new Task(() =>
            {
                folderCount = WebsiteUtility.Instance.DataProviderManager.DmsFolderDataProvider.GetCountInfoOfIsDelete();
            });
            task.Start();
            Task.WaitAll(new Task[] { task2, task });

            //统计在线用户
            int onLineUser = WebsiteUtility.Instance.EDoc2Managers.SignedInUserManager.GetOnlineUserToke().Count;

            // all sums every key, while notDeleted and deleted fall back to 0 if their key is
            // missing. For example, {false:90, true:10} gives all 100, notDeleted 90 and deleted
            // 10.
            result["data"] = new
            {
                file = new
                {
                    all = fileCount.Sum(c => c.Value),
                    notDeleted = fileCount.FirstOrDefault(c => c.Key == false).Value,
                    deleted = fileCount.FirstOrDefault(c => c.Key == true).Value,
                },
                folder = new
                {
                    all = folderCount.Sum(c => c.Value),
                    notDeleted = folderCount.FirstOrDefault(d => d.Key == false).Value,
                    deleted = folderCount.FirstOrDefault(c => c.Key == true).Value,
                }
            };
            result["result"] = 0;
        }

        /// <summary>
        /// 获取宗卷文件数量统计
        /// </summary>
        /// <param name="result"></param>
        public void GetFolderByFileStatiscs(Dictionary<string, object> result)
        {
            // The buckets are half-open ranges on the child file count: [2000,5000), [5000,10000),
            // [10000,50000) and 50000 or more. A folder with 4999 files lands in the first bucket
            // and one with 5000 in the second, while folders under 2000 are counted nowhere.
            long _2kto5k = 0;
            long _5kto10k = 0;
            long _10kto50k = 0;
            long _gt50k = 0;
            // The four QueryCount calls run in parallel, and each writes only its own captured
            // local, so no two tasks write the same variable.
            Task task = new Task(() =>
           {
               _2kto5k = WebsiteUtility.Instance.EDoc2Managers.DataProviderManager.DmsFolderDataProvider.QueryCount(c => (c.FolderChildFilesCount >= 2000 && c.FolderChildFilesCount < 5000));
           });
            task.Start();
            Task task2 = new Task(() =>
          {
              _5kto10k = WebsiteUtility.Instance.EDoc2Managers.DataProviderManager.DmsFolderDataProvider.QueryCount(c => (c.FolderChildFilesCount >= 5000 && c.FolderChildFilesCount < 10000));
          });
            task2.Start();
            Task task3 = new Task(() =>
          {
              _10kto50k = WebsiteUtility.Instance.EDoc2Managers.DataProviderManager.DmsFolderDataProvider.QueryCount(c => (c.FolderChildFilesCount >= 10000 && c.FolderChildFilesCount < 50000));
          });
            task3.Start();
            Task task4 = new Task(() =>
          {
              _gt50k = WebsiteUtility.Instance.EDoc2Managers.DataProviderManager.DmsFolderDataProvider.QueryCount(c => (c.FolderChildFilesCount >= 50000 ));
          });
            task4.Start();
            // The locals are read only after all four tasks finish, and a failed query surfaces
            // here as an AggregateException.
            Task.WaitAll(new Task[] { task, task2,task3,task4 });

            result["data"] = new
            {
                _2kto5k = _2kto5k,
                _5kto10k = _5kto10k,
                _10kto50k = _10kto50k,
                _gt50k = _gt50k
            };
            result["result"] = 0;
        }

        /// <summary>
        ///  查看宗卷文件数量范围的宗卷列表
        /// </summary>
        /// <param name="result"></param>
        public void GetFolderByRangeFileCount(Dictionary<string, object> result)
        {
            // String defaults apply when a key is absent: page 1, page size 20, minimum 0 and
            // maximum -1.
            int pageNum = Convert.ToInt32(RequestExtend.Get(Context.Request, "pageNum", "1"));
            int pageSize = Convert.ToInt32(RequestExtend.Get(Context.Request, "pageSize", "20"));
            int minChildFile = Convert.ToInt32(RequestExtend.Get(Context.Request, "minChildFile", "0"));
            int? maxChildFile = Convert.ToInt32(RequestExtend.Get(Context.Request, "maxChildFile", "-1"));

            // A maximum of -1, whether defaulted or sent explicitly, becomes null, which is passed
            // on as the missing upper bound. Other negative values pass through unchanged.
            maxChildFile = (maxChildFile == -1) ? null : maxChildFile;

            int totalCount = 0;
            var folders = WebsiteUtility.Instance.EDoc2Managers.EDoc2FolderManager.GetFolderByChildFileRangeList(minChildFile, maxChildFile, pageNum, pageSize, out totalCount);

            // If the manager returns null, the list holds a single placeholder row of empty
            // strings rather than no rows.
            var resultFolderDict = AddFolderToDict(folders);
            result["result"] = 0;
            result["folderList"] = resultFolderDict;
            result["totalCount"] = totalCount;
        }


        /// <summary>
        /// 获取宗卷子文件夹数量统计
        /// </summary>
        /// <param name="result"></param>
        public void GetFolderByFolderStatiscs(Dictionary<string, object> result)
        {
            // Same bucket boundaries as the file statistics, but applied to
            // FolderChildFoldersCount, with the four queries likewise run in parallel.
            long _2kto5k = 0;
            long _5kto10k = 0;
            long _10kto50k = 0;
            long _gt50k = 0;
            Task task = new Task(() =>
            {
                _2kto5k = WebsiteUtility.Instance.EDoc2Managers.DataProviderManager.DmsFolderDataProvider.QueryCount(c => (c.FolderChildFoldersCount >= 2000 && c.FolderChildFoldersCount < 5000));
            });
            task.Start();
            Task task2 = new Task(() =>
            {
                _5kto10k = WebsiteUtility.Instance.EDoc2Managers.DataProviderManager.DmsFolderDataProvider.QueryCount(c => (c.FolderChildFoldersCount >= 5000 && c.FolderChildFoldersCount < 10000));
            });
            task2.Start();
            Task task3 = new Task(() =>
            {
                _10kto50k = WebsiteUtility.Instance.EDoc2Managers.DataProviderManager.DmsFolderDataProvider.QueryCount(c => (c.FolderChildFoldersCount >= 10000 && c.FolderChildFoldersCount < 50000));
            });
            task3.Start();
            Task task4 = new Task(() =>
            {
                _gt50k = WebsiteUtility.Instance.EDoc2Managers.DataProviderManager.DmsFolderDataProvider.QueryCount(c => (c.FolderChildFoldersCount >= 50000));
            });
            task4.Start();
            Task.WaitAll(new Task[] { task, task2, task3, task4 });

            result["data"] = new
            {
                _2kto5k = _2kto5k,
                _5kto10k = _5kto10k,
                _10kto50k = _10kto50k,
                _gt50k = _gt50k
            };
            result["result"] = 0;
        }

        /// <summary>
        ///  查看宗卷子文件夹数量范围的宗卷列表
        /// </summary>
        /// <param name="result"></param>
        public void GetFolderByRangeFolderCount(Dictionary<string, object> result)
        {
            int pageNum = Convert.ToInt32(RequestExtend.Get(Context.Request, "pageNum", "1"));
            int pageSize = Convert.ToInt32(RequestExtend.Get(Context.Request, "pageSize", "20"));
            // Same defaults and -1-to-null handling as the file range list, applied here to child
            // folder counts.
            int minChildFolder = Convert.ToInt32(RequestExtend.Get(Context.Request, "minChildFolder", "0"));
            int? maxChildFolder = Convert.ToInt32(RequestExtend.Get(Context.Request, "maxChildFolder", "-1"));

            maxChildFolder = (maxChildFolder == -1) ? null : maxChildFolder;

            int totalCount = 0;
            var folders = WebsiteUtility.Instance.EDoc2Managers.EDoc2FolderManager.GetFolderByChildFolderRangeList(minChildFolder, maxChildFolder, pageNum, pageSize, out totalCount);

            var resultFolderDict = AddFolderToDict(folders);
            result["result"] = 0;
            result["folderList"] = resultFolderDict;
            result["totalCount"] = totalCount;
        }

        /// <summary>
        /// 获取上传下载统计结果
        /// </summary>
        /// <param name="result"></param>
        public void GetDownUpladStatiscs(Dictionary<string, object> result)
        {
            //结果集中
            DateTime begtime = PageHelper.GetFormValue("begTime", DateTime.Parse(DateTime.Now.AddDays(-4).ToShortDateString()));
            DateTime endtime = PageHelper.GetFormValue("endTime", DateTime.Parse(DateTime.Now.AddDays(1).ToShortDateString()));
            // The default operation type list is the two codes formatted into a comma-separated
            // string, and it is parsed the same way as the client types above.
            string optTypeStr = PageHelper.GetFormValue("optType", string.Format("{0},{1}", 301, 314));
            int[] optTypeArray = optTypeStr.Split(",", StringSplitOptions.RemoveEmptyEntries).Select(c => int.Parse(c)).ToArray();

            //查询
            IList<OperateCountInfo> result_Data;
            // The file management service fills the per-operation counts for the date window
            // through the out parameter.
            WebsiteUtility.Instance.EDoc2FileManagement.FindFileOperatTypeAggereate(begtime, endtime, optTypeArray, out result_Data);
            result["result"] = 0;
            result["data"] = result_Data;
        }

        /// <summary>
        /// 添加列表
        /// </summary>
        /// <param name="folders"></param>
        /// <returns></returns>
        private List<Dictionary<string, object>> AddFolderToDict(List<DmsFolderDataEntity> folders)
        {
            // A null input produces one row whose values are all empty strings, while an empty,
            // non-null list produces an empty result.
            List<Dictionary<string, object>> resultFolderDict = new List<Dictionary<string, object>>();
            if (folders == null)
            {
                Dictionary<string, object> folder = new Dictionary<string, object>();
                folder["folderId"] = "";
                folder["folderName"] = "";
                folder["folderPath"] = "";
                folder["subFolderCount"] = "";
                folder["subFileCount"] = "";
                folder["curFolderCount"] = "";
                folder["curFileCount"] = "";
                folder["usedSize"] = "";
                folder["maxSize"] = "";
                folder["folderCreateTime"] = "";
                resultFolderDict.Add(folder);
            }
            else
            {
                foreach (var d in folders)
                {
                    Dictionary<string, object> folder = new Dictionary<string, object>();
                    folder["folderId"] = d.FolderId;
                    folder["folderName"] = d.FolderName;
                    string folderPathName;
                    // Each folder needs its own lookup to turn the stored FolderPath into a name
                    // path, which is then passed through CommonHelper.ReplacetopFolderName before
                    // it is stored.
                    WebsiteUtility.Instance.EDoc2FolderManagement.GetFolderNamePath(d.FolderPath, out folderPathName);
                    folder["folderPath"] = CommonHelper.ReplacetopFolderName(folderPathName);
                    // These are the same stored child-count columns that the bucket queries filter
                    // on.
                    folder["curFolderCount"] = d.FolderChildFoldersCount;
                    folder["curFileCount"] = d.FolderChildFilesCount;
                    folder["usedSize"] = d.FolderSize;
                    folder["maxSize"] = d.FolderMaxFolderSize;
                    folder["folderCreateTime"] = d.FolderCreateTime;
                    resultFolderDict.Add(folder);
                }
            }
            return resultFolderDict;
        }
    }


}
