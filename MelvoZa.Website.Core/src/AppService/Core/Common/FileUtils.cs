using System.Collections.Generic;
using MelvoZa.Document;
using MelvoZa.Website;

namespace MelvoZa.AppService.Core.Common
{
    /// <summary>
    /// Files as the version pages show them.
    /// </summary>
    public static class FileUtils
    {
        /// <summary>
        /// The file's id, name, state, current operator and versions (null when the token's user has no such file).
        /// </summary>
        public static Dictionary<string, object> MapEdoc2File2DictForFileVersion(string token, int fileId)
        {
            WebsiteUtility.Instance.DocumentManagement.GetFileById(token, fileId, out IEDoc2File file);
            return file == null ? null : new Dictionary<string, object>
            {
                { "id", file.FileId },
                { "name", file.FileName },
                { "size", file.FileCurVerId == 0 ? file.FileLastSize : file.FileCurSize },
                { "state", file.FileState },
                { "currentOperatorId", file.FileCurrentOperatorId },
                { "currentOperator", file.FileCurrentOperatorName },
                { "curVerId", file.FileCurVerId },
                { "lastVerId", file.FileLastVerId },
                { "curVerNumStr", file.FileCurVerNumStr },
                { "lastVerNumStr", file.FileLastVerNumStr },
                { "remark", file.FileRemark }
            };
        }
    }
}
