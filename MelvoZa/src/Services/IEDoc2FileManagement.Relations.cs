using System.Collections;
using System.Collections.Generic;
using MelvoZa.Document;

namespace MelvoZa.Services
{
    /// <summary>
    /// A file's related files and their rules, its attachments and its tags.
    /// </summary>
    public partial interface IEDoc2FileManagement
    {
        int GetRelatedFileList(string token, int pageNum, int pageSize, int fileId, out int totalCount, out List<IEDoc2RelateFileInfo> relateFiles);

        int GetByRelatedFiles(string token, int pageNum, int pageSize, int fileId, out int totalCount, out List<IEDoc2RelateFileInfo> relateFiles);

        int CreateRelationshipFile(string relatedFileIds, int relateMode, int fileId);

        int CreateRelattionFile(Hashtable relatedFiles, int fileId);

        int RemoveRelationship(string token, int relatedFileId, int fileId);

        bool IsExistRelation(string token, string fileIds);

        int GetRelationFileByFileIds(string token, string fileIds, out List<IEDoc2File> files);

        int GetFileRelationRule(string token, int fileId, out List<IEDoc2FileRelateRule> rules);

        int SaveFileRelationRule(string token, int fileId, IEDoc2FileRelateRule rule);

        int DeleteFileRelationRule(string token, int fileId, int[] ruleTypes);

        int GetFileTags(int fileId, ref List<IEDoc2ObjTags> tags);

        int UpdateFileTags(string token, int userId, int fileId, (string, int)[] tagNames, (string, int)[] tagIds);

        int DelFileTag(string token, int identityId, int fileId, string tagId);

        int GetAllFileAttachDataEntityList(int fileId, out List<IEDoc2FileAttach> attaches);

        int CreateFileAttach(string token, int attachFileId, int attachType, int fileId);

        int CreateFileAttachs(string token, int fileId, Hashtable attachs);

        int UpdateAttachByFileId(string attachFileId, string attachTypeZhcn, string attachTypeZhtw, string attachTypeEn, string attachTypeJa);

        int RemoveFileAttach(string token, int attachFileId, int fileId);

        int CalculatePermission(string token, IEDoc2File file, ref int currentPerm);

        int CalculatePermission(int userId, IEDoc2File file, out int currentPerm);

        int CalculatePermission(int userId, IEDoc2File file, out int currentPerm, string shareCode);
    }
}
