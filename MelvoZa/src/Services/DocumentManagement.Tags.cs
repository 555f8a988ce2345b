using System;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MelvoZa.Document;

namespace MelvoZa.Services
{
    /// <summary>
    /// The tags of the documents (table DmsObjTag: ObjId a file's id, or 0 for a tag a user keeps for later).
    /// </summary>
    public partial class DocumentManagement
    {
        private const int TagsPageSize = 50;

        /// <summary>
        /// The tag names holding tagName (all for none), each with the id of its first row: the most used first
        /// (byUse), else by name.
        /// </summary>
        public int GetTags(string token, string tagName, int objType, string objId, bool byUse, out Dictionary<object, object> tags)
        {
            tags = new Dictionary<object, object>();
            int result = CheckToken(token);
            if (result != (int)EDocErrorCode.Success)
            {
                return result;
            }
            var named = _instance.DataProviderManager.DmsObjTagDataProvider.Select()
                .Where(t => !string.IsNullOrEmpty(t.TagName) && t.TagName.IndexOf(tagName ?? string.Empty, StringComparison.OrdinalIgnoreCase) >= 0)
                .GroupBy(t => t.TagName);
            foreach (var tag in byUse ? named.OrderByDescending(g => g.Count()).ThenBy(g => g.Key) : named.OrderBy(g => g.Key))
            {
                tags[tag.Key] = tag.Min(t => t.Id);
            }
            return result;
        }

        /// <summary>
        /// The names of the tags the user made, by name.
        /// </summary>
        public int GetTagsByCreatorId(int userId, out List<string> tags)
        {
            tags = _instance.DataProviderManager.DmsObjTagDataProvider.Query(t => t.Creator == userId).Select(t => t.TagName).Distinct().OrderBy(n => n).ToList();
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// A page (pageNum from 1) of the tag names, the most used first: {tagName, count}.
        /// </summary>
        public int GetTagsAll(string token, int pageNum, int themeColor, out List<Dictionary<string, string>> tags)
        {
            tags = new List<Dictionary<string, string>>();
            int result = CheckToken(token);
            if (result == (int)EDocErrorCode.Success)
            {
                tags = _instance.DataProviderManager.DmsObjTagDataProvider.Select().GroupBy(t => t.TagName).OrderByDescending(g => g.Count()).ThenBy(g => g.Key)
                    .Skip((Math.Max(pageNum, 1) - 1) * TagsPageSize).Take(TagsPageSize)
                    .Select(g => new Dictionary<string, string> { { "tagName", g.Key }, { "count", g.Count().ToString() } }).ToList();
            }
            return result;
        }

        /// <summary>
        /// Keeps the names as the signed-in user's own tags, those the user has not yet.
        /// </summary>
        public int CreateUserTagBatch(string token, List<string> tagNames)
        {
            UserInfoOf(token, out int userId, out int result);
            if (result != (int)EDocErrorCode.Success)
            {
                return result;
            }
            var provider = _instance.DataProviderManager.DmsObjTagDataProvider;
            foreach (string name in tagNames.Distinct().Where(n => provider.QueryCount(t => t.Creator == userId && t.TagName == n) == 0))
            {
                provider.Insert(new DmsObjTagDataEntity { ObjId = 0, TagName = name, CreateTime = DateTime.Now, Creator = userId });
            }
            return result;
        }

        /// <summary>
        /// A page (pageNum from 1) of the ids of the files that have the tag, and how many there are.
        /// </summary>
        public int GetObjIdsByTag(string token, string tagName, string objType, string startTime, string endTime, int pageNum, int pageSize, out List<string> objIds, out int totalCount, bool sortDesc, string sortField)
        {
            List<int> ids = _instance.DataProviderManager.DmsObjTagDataProvider.Query(t => t.TagName == tagName && t.ObjId > 0).Select(t => t.ObjId).Distinct().OrderBy(id => id).ToList();
            totalCount = ids.Count;
            objIds = ids.Skip((Math.Max(pageNum, 1) - 1) * pageSize).Take(pageSize).Select(id => id.ToString()).ToList();
            return CheckToken(token);
        }

        /// <summary>
        /// The files of the ids (those not deleted), sorted by the file's property that sortField names.
        /// </summary>
        public int GetFilesByIds(string token, List<string> fileIds, bool sortDesc, string sortField, bool withoutDeleted, out List<IEDoc2File> files)
        {
            files = fileIds.Select(id => ToFile(GetFileEntity(int.Parse(id)))).Where(f => f != null).ToList();
            System.Reflection.PropertyInfo sortBy = typeof(IEDoc2File).GetProperty(sortField ?? string.Empty) ?? typeof(IEDoc2File).GetProperty(nameof(IEDoc2File.FileName));
            files = (sortDesc ? files.OrderByDescending(f => sortBy.GetValue(f)) : files.OrderBy(f => sortBy.GetValue(f))).ToList();
            return CheckToken(token);
        }
    }
}
