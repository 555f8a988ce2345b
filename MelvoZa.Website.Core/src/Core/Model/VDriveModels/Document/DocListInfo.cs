/*
 * Converts the loosely typed IDocListInfo from the document library into this site's typed list
 * model. Parse copies the flags and turns each dictionary in FilesInfo and FoldersInfo into a
 * FileDetailInfo or FolderInfo. It maps info items with DocInfoItem.Parser and reads the paging
 * settings by key. Each dictionary field goes through GetValue, so a missing key or null value
 * becomes the target type's default.
 */
using System.Collections.Generic;
using MelvoZa.Common.Cache;
using MelvoZa.Document;
using System.IO;

namespace MelvoZa.Website.Core.Model.VDriveModels.Document
{
    public class DocListInfo
    {
        private static readonly EDoc2CacheManager UserByIdRestApiCache =
            new EDoc2CacheManager("userByIdRestApiCache", true);

        public bool EnabledOutSend { get; set; }

        public List<FileDetailInfo> FilesInfo { get; set; }

        public List<FolderInfo> FoldersInfo { get; set; }

        public List<DocInfoItem> InfoItems { get; set; }

        public bool IsArchive { get; set; }

        public bool MustOnline { get; set; }

        public bool SecurityEnable { get; set; }

        public DocListSettings Settings { get; set; }

        /// <summary>
        /// On return, FilesInfo, FoldersInfo and InfoItems are never null, even when the source has
        /// no entries. Settings stays null when the source has none.
        /// </summary>
        internal static DocListInfo Parse(string token, IDocListInfo e)
        {
            var ret = new DocListInfo();
            ret.EnabledOutSend = e.EnabledOutSend;
            ret.FilesInfo = new List<FileDetailInfo>();
            // The explicit cast needs FilesInfo to be exactly a List of string-to-object
            // dictionaries, else it throws InvalidCastException. A null passes the cast and leaves
            // the list empty.
            var filesInfo = (List<Dictionary<string, object>>) e.FilesInfo;
            if (filesInfo != null)
                foreach (Dictionary<string, object> file in filesInfo)
                    ret.FilesInfo.Add(ParseFileEntity(token, file));

            ret.FoldersInfo = new List<FolderInfo>();
            var foldersInfo = (List<Dictionary<string, object>>) e.FoldersInfo;
            if (foldersInfo != null)
                foreach (Dictionary<string, object> folder in foldersInfo)
                    ret.FoldersInfo.Add(ParseFolderEntity(folder));

            ret.InfoItems = new List<DocInfoItem>();
            // InfoItems must be non-null because it is enumerated directly. The foreach casts each
            // element to DocInfo.DocInfoItem.
            foreach (DocInfo.DocInfoItem item in e.InfoItems)
                ret.InfoItems.Add(DocInfoItem.Parser(item));
            ret.IsArchive = e.IsArchive;
            ret.MustOnline = e.MustOnline;
            ret.SecurityEnable = e.SecurityEnable;

            // Each present key is parsed through its string form, so 3 or "3" both give 3. A null
            // value throws NullReferenceException, non-numeric text throws FormatException, and
            // absent keys leave the property at zero.
            var settings = (Dictionary<string, object>) e.Settings;
            if (settings != null)
            {
                ret.Settings = new DocListSettings();
                if (settings.ContainsKey("docViewId"))
                    ret.Settings.DocViewId = int.Parse(settings["docViewId"].ToString());
                if (settings.ContainsKey("pageNum"))
                    ret.Settings.PageNum = int.Parse(settings["pageNum"].ToString());
                if (settings.ContainsKey("pageSize"))
                    ret.Settings.PageSize = int.Parse(settings["pageSize"].ToString());
                if (settings.ContainsKey("totalCount"))
                    ret.Settings.TotalCount = int.Parse(settings["totalCount"].ToString());
                if (settings.ContainsKey("docViewId"))
                    ret.Settings.ViewMode = settings["docViewId"].ToString();
            }

            return ret;
        }

        /// <summary>
        /// Maps a folder dictionary's camel-case keys onto FolderInfo, e.g. "childFolderCount" to
        /// FolderChildFoldersCount and "permission" to FolderPermData. Absent keys leave 0, null or
        /// DateTime.MinValue.
        /// </summary>
        private static FolderInfo ParseFolderEntity(Dictionary<string, object> folder)
        {
            var fd = new FolderInfo
            {
                FolderId = GetValue<int>(folder, "id"),
                FolderName = GetValue<string>(folder, "name"),
                FolderCode = GetValue<string>(folder, "code"),
                FolderPath = GetValue<string>(folder, "path"),
                ParentFolderId = GetValue<int>(folder, "parentFolderId"),
                FolderChildFilesCount = GetValue<int>(folder, "childFileCount"),
                FolderChildFoldersCount = GetValue<int>(folder, "childFolderCount"),
                FolderSize = GetValue<long>(folder, "size"),
                FolderMaxFolderSize = GetValue<long>(folder, "maxFolderSize"),
                FolderCreateTime = GetValue<System.DateTime>(folder, "createTime"),
                FolderModifyTime = GetValue<System.DateTime>(folder, "modifyTime"),
                FolderCreateOperator = GetValue<int>(folder, "creatorId"),
                FolderModifyOperator = GetValue<int>(folder, "editorId"),
                FolderState = GetValue<int>(folder, "state"),
                FolderType = GetValue<int>(folder, "folderType"),
                FolderPermData = GetValue<int>(folder, "permission")
            };
            return fd;
        }

        /// <summary>
        /// Uses the same key scheme as ParseFolderEntity. Fields with no matching key, such as
        /// FileArchiveTime, keep their defaults.
        /// </summary>
        private static FileDetailInfo ParseFileEntity(string token, Dictionary<string, object> file)
        {
            var fd = new FileDetailInfo
                         {
                             FileId = GetValue<int>(file, "id"),
                             FileName = GetValue<string>(file, "name")
                         };
            // Derived from the name, not read from the dictionary: "report.docx" gives ".docx",
            // "report" gives an empty string and a null name gives null.
            fd.FileExtName = Path.GetExtension(fd.FileName);
            fd.FileCurCode = GetValue<string>(file, "code");
            fd.ParentFolderId = GetValue<int>(file, "parentFolderId");
            // The "size" key fills FileLastSize, while "curSize" fills FileCurSize.
            fd.FileLastSize = GetValue<long>(file, "size");
            fd.FileCurSize = GetValue<long>(file, "curSize");
            fd.FileCreateTime = GetValue<System.DateTime>(file, "createTime");
            fd.FileModifyTime = GetValue<System.DateTime>(file, "modifyTime");
            fd.FileCreateOperator = GetValue<int>(file, "creatorId");
            fd.FileModifyOperator = GetValue<int>(file, "editorId");
            fd.FileState = GetValue<int>(file, "state");
            fd.FileCurVerNumStr = GetValue<string>(file, "curVerNumStr");
            fd.FileType = GetValue<int>(file, "fileType");
            fd.FileCurrentOperatorId = GetValue<int>(file, "currentOperatorId");
            fd.FileLastVerId = GetValue<int>(file, "lastVerId");
            fd.FileLastVerNumStr = GetValue<string>(file, "lastVerNumStr");
            fd.FilePermData = GetValue<int>(file, "permission");

            return fd;
        }

        /// <summary>
        /// Returns default(T) when the key is absent or its value is null, otherwise converts with
        /// Convert.ChangeType. An int 1024 read as long gives 1024 and "12" read as int gives 12. A
        /// long 3000000000 read as int throws OverflowException, and unparsable text throws
        /// FormatException.
        /// </summary>
        public static T GetValue<T>(Dictionary<string, object> dict, string key)
        {
            var ret = default(T);
            if (dict.ContainsKey(key))
            {
                var d = dict[key];
                if (d != null) ret = (T) System.Convert.ChangeType(d, typeof(T));
            }

            return ret;
        }
    }
}
