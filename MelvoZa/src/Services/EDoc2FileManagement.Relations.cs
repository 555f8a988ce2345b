using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MelvoZa.Document;

namespace MelvoZa.Services
{
    /// <summary>
    /// A file's related files (table DmsFileRelation: the files a file names, and those that name it), the rules that
    /// find more of them, its attachments (DmsFileAttach) and its tags (DmsObjTag).
    /// </summary>
    public partial class EDoc2FileManagement
    {
        /// <summary>
        /// One page (pageNum from 1) of the files the file names as related.
        /// </summary>
        public int GetRelatedFileList(string token, int pageNum, int pageSize, int fileId, out int totalCount, out List<IEDoc2RelateFileInfo> relateFiles)
        {
            return RelatedPage(_instance.DataProviderManager.DmsFileRelationDataProvider.Query(r => r.FileId == fileId), r => r.RelatedFileId, pageNum, pageSize, out totalCount, out relateFiles);
        }

        /// <summary>
        /// One page (pageNum from 1) of the files that name the file as related.
        /// </summary>
        public int GetByRelatedFiles(string token, int pageNum, int pageSize, int fileId, out int totalCount, out List<IEDoc2RelateFileInfo> relateFiles)
        {
            return RelatedPage(_instance.DataProviderManager.DmsFileRelationDataProvider.Query(r => r.RelatedFileId == fileId), r => r.FileId, pageNum, pageSize, out totalCount, out relateFiles);
        }

        private int RelatedPage(IList<DmsFileRelationDataEntity> relations, Func<DmsFileRelationDataEntity, int> otherFileId, int pageNum, int pageSize, out int totalCount, out List<IEDoc2RelateFileInfo> relateFiles)
        {
            var all = new List<IEDoc2RelateFileInfo>();
            foreach (DmsFileRelationDataEntity relation in relations)
            {
                if (_instance.DocumentManagement.GetFileById(otherFileId(relation), out IEDoc2File file) == 0)
                {
                    all.Add(new IEDoc2RelateFileInfo { Edoc2File = file, RelateMode = relation.RelateMode });
                }
            }
            totalCount = all.Count;
            relateFiles = all.Skip((Math.Max(pageNum, 1) - 1) * pageSize).Take(pageSize).ToList();
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Relates the files of the list ("3,5,8") to the file, each once; the file itself is skipped.
        /// </summary>
        public int CreateRelationshipFile(string relatedFileIds, int relateMode, int fileId)
        {
            var relatedFiles = new Hashtable();
            foreach (string id in (relatedFileIds ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                relatedFiles[id] = relateMode;
            }
            return CreateRelattionFile(relatedFiles, fileId);
        }

        /// <summary>
        /// Relates the files (key: id, value: relate mode) to the file; InvalidArgument for an id of no file.
        /// </summary>
        public int CreateRelattionFile(Hashtable relatedFiles, int fileId)
        {
            foreach (DictionaryEntry entry in relatedFiles)
            {
                if (!int.TryParse(Convert.ToString(entry.Key), out int relatedFileId) || _instance.DocumentManagement.GetFileById(relatedFileId, out IEDoc2File related) != 0)
                {
                    return (int)EDocErrorCode.InvalidArgument;
                }
                if (relatedFileId != fileId && _instance.DataProviderManager.DmsFileRelationDataProvider.QueryCount(r => r.FileId == fileId && r.RelatedFileId == relatedFileId) == 0)
                {
                    _instance.DataProviderManager.DmsFileRelationDataProvider.Insert(new DmsFileRelationDataEntity { FileId = fileId, RelatedFileId = relatedFileId, RelateMode = Convert.ToInt32(entry.Value) });
                }
            }
            return (int)EDocErrorCode.Success;
        }

        public int RemoveRelationship(string token, int relatedFileId, int fileId)
        {
            foreach (DmsFileRelationDataEntity relation in _instance.DataProviderManager.DmsFileRelationDataProvider.Query(r => r.FileId == fileId && r.RelatedFileId == relatedFileId))
            {
                _instance.DataProviderManager.DmsFileRelationDataProvider.Delete(relation);
            }
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Whether the first file of the list ("3,5,8") is related, either way, to one of the others.
        /// </summary>
        public bool IsExistRelation(string token, string fileIds)
        {
            GetRelationFileByFileIds(token, fileIds, out List<IEDoc2File> files);
            return files.Count > 0;
        }

        /// <summary>
        /// The files among the others of the list ("3,5,8") that are related, either way, to the first one.
        /// </summary>
        public int GetRelationFileByFileIds(string token, string fileIds, out List<IEDoc2File> files)
        {
            files = new List<IEDoc2File>();
            int[] ids = (fileIds ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();
            if (ids.Length == 0)
            {
                return (int)EDocErrorCode.InvalidArgument;
            }
            int master = ids[0];
            foreach (int id in ids.Skip(1))
            {
                if (_instance.DataProviderManager.DmsFileRelationDataProvider.QueryCount(r => (r.FileId == master && r.RelatedFileId == id) || (r.FileId == id && r.RelatedFileId == master)) > 0
                    && _instance.DocumentManagement.GetFileById(id, out IEDoc2File file) == 0)
                {
                    files.Add(file);
                }
            }
            return (int)EDocErrorCode.Success;
        }

        public int GetFileRelationRule(string token, int fileId, out List<IEDoc2FileRelateRule> rules)
        {
            rules = _instance.DataProviderManager.DmsFileRelateRuleDataProvider.Query(r => r.FileId == fileId)
                .Select(r => (IEDoc2FileRelateRule)new EDoc2FileRelateRule(r.FileId, r.RuleType, r.RuleContent)).ToList();
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Keeps the rule as the file's one rule of its type.
        /// </summary>
        public int SaveFileRelationRule(string token, int fileId, IEDoc2FileRelateRule rule)
        {
            DeleteFileRelationRule(token, fileId, new[] { rule.RuleType });
            _instance.DataProviderManager.DmsFileRelateRuleDataProvider.Insert(new DmsFileRelateRuleDataEntity { FileId = fileId, RuleType = rule.RuleType, RuleContent = rule.RuleContent });
            return (int)EDocErrorCode.Success;
        }

        public int DeleteFileRelationRule(string token, int fileId, int[] ruleTypes)
        {
            foreach (DmsFileRelateRuleDataEntity rule in _instance.DataProviderManager.DmsFileRelateRuleDataProvider.Query(r => r.FileId == fileId && ruleTypes.Contains(r.RuleType)))
            {
                _instance.DataProviderManager.DmsFileRelateRuleDataProvider.Delete(rule);
            }
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// The token's user's permission on the file (as CalculatePermission by its id).
        /// </summary>
        public int CalculatePermission(string token, IEDoc2File file, ref int currentPerm)
        {
            return CalculatePermission(token, file.FileId, out currentPerm, string.Empty);
        }

        public int CalculatePermission(int userId, IEDoc2File file, out int currentPerm)
        {
            return CalculatePermission(userId, file, out currentPerm, string.Empty);
        }

        /// <summary>
        /// The user's permission on the file, as the permission module works it out (shareCode is not read: no share
        /// grants it).
        /// </summary>
        public int CalculatePermission(int userId, IEDoc2File file, out int currentPerm, string shareCode)
        {
            currentPerm = _instance.PermModule.DocPermCalculator.CalculateFilePerm(file, userId);
            return (int)EDocErrorCode.Success;
        }
    }
}
