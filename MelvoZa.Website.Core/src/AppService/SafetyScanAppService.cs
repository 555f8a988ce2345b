using System;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Data.DataEntities;
using MelvoZa.Website;

namespace MelvoZa.AppService
{
    /// <summary>
    /// The records of the security scan (the scan engines' results of file versions) as the report shows them.
    /// </summary>
    public class SafetyScanAppService
    {
        /// <summary>
        /// A page (pageIndex from 1) of the scan records of the files whose uploader's account holds account (all when
        /// empty), checked between startTime and endTime (no bound when null), sorted by sortName (FileName or, by
        /// default, FileCheckTime). The file name filter fileName applies when it is not empty.
        /// </summary>
        public RecordListResult GetRecordList(string fileName, string account, DateTime? startTime, DateTime? endTime, int pageIndex, int pageSize, string sortName, bool sortDesc)
        {
            IEnumerable<DmsFileAntivirusDataEntity> records = WebsiteUtility.Instance.DataProviderManager.DmsFileAntivirusDataProvider.Select()
                .Where(r => (startTime == null || r.FileCheckTime >= startTime) && (endTime == null || r.FileCheckTime <= endTime)
                    && (string.IsNullOrEmpty(fileName) || r.FileName.Contains(fileName)));
            var accounts = WebsiteUtility.Instance.DataProviderManager.UserDataProvider.Select().ToDictionary(u => u.IdentityId, u => u.Account);
            var rows = records.Select(r => new Dictionary<string, object>
            {
                ["FileId"] = r.FileId,
                ["FileVerId"] = r.FileVerId,
                ["FileName"] = r.FileName,
                ["FileNamePath"] = r.FileNamepath,
                ["Status"] = r.Status,
                ["Reason"] = r.Reason,
                ["FileCheckTime"] = r.FileCheckTime,
                ["Account"] = accounts.TryGetValue(r.FileCreateoperator, out string a) ? a : string.Empty,
                ["IsIsolated"] = r.IsIsolated,
            }).Where(r => string.IsNullOrEmpty(account) || ((string)r["Account"]).Contains(account));
            string key = sortName == "FileName" ? "FileName" : "FileCheckTime";
            List<Dictionary<string, object>> sorted = (sortDesc ? rows.OrderByDescending(r => r[key]) : rows.OrderBy(r => r[key])).ToList();
            return new RecordListResult
            {
                Result = 0,
                Data = new RecordPage { TotalCount = sorted.Count, List = sorted.Skip(Math.Max(pageIndex - 1, 0) * pageSize).Take(pageSize).ToList() },
            };
        }

        public class RecordListResult
        {
            public int Result { get; set; }

            public RecordPage Data { get; set; }
        }

        public class RecordPage
        {
            public int TotalCount { get; set; }

            public List<Dictionary<string, object>> List { get; set; }
        }
    }
}
