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
    /// The tags set on files (table DmsObjTag; a tag's id is its row's) and the files attached to files
    /// (table DmsFileAttach).
    /// </summary>
    public partial class EDoc2FileManagement
    {
        public int GetFileTags(int fileId, ref List<IEDoc2ObjTags> tags)
        {
            tags = _instance.DataProviderManager.DmsObjTagDataProvider.Query(t => t.ObjId == fileId).OrderBy(t => t.Id)
                .Select(t => new IEDoc2ObjTags { TagId = t.Id.ToString(), TagName = t.TagName, Content = t.Content, CreateTime = t.CreateTime, Creator = t.Creator }).ToList();
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Keeps of the file's tags those whose ids are given (all when none is), and adds a tag of each name given.
        /// </summary>
        public int UpdateFileTags(string token, int userId, int fileId, (string, int)[] tagNames, (string, int)[] tagIds)
        {
            var kept = tagIds.Select(t => t.Item1).ToList();
            foreach (DmsObjTagDataEntity tag in _instance.DataProviderManager.DmsObjTagDataProvider.Query(t => t.ObjId == fileId))
            {
                if (kept.Count > 0 && !kept.Contains(tag.Id.ToString()))
                {
                    _instance.DataProviderManager.DmsObjTagDataProvider.Delete(tag);
                }
            }
            foreach ((string name, int _) in tagNames.Where(t => !string.IsNullOrWhiteSpace(t.Item1)))
            {
                _instance.DataProviderManager.DmsObjTagDataProvider.Insert(new DmsObjTagDataEntity { ObjId = fileId, TagName = name, CreateTime = DateTime.Now, Creator = userId });
            }
            return (int)EDocErrorCode.Success;
        }

        public int DelFileTag(string token, int identityId, int fileId, string tagId)
        {
            int.TryParse(tagId, out int id);
            foreach (DmsObjTagDataEntity tag in _instance.DataProviderManager.DmsObjTagDataProvider.Query(t => t.ObjId == fileId && t.Id == id))
            {
                _instance.DataProviderManager.DmsObjTagDataProvider.Delete(tag);
            }
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// The files attached to the file, with the names of their kinds.
        /// </summary>
        public int GetAllFileAttachDataEntityList(int fileId, out List<IEDoc2FileAttach> attaches)
        {
            return GetAllFileAttachDataEntityList(a => a.FileId == fileId, out attaches);
        }

        private int GetAllFileAttachDataEntityList(System.Linq.Expressions.Expression<Func<DmsFileAttachDataEntity, bool>> which, out List<IEDoc2FileAttach> attaches)
        {
            attaches = new List<IEDoc2FileAttach>();
            foreach (DmsFileAttachDataEntity attach in _instance.DataProviderManager.DmsFileAttachDataProvider.Query(which))
            {
                if (_instance.DocumentManagement.GetFileById(attach.AttachFileId, out IEDoc2File file) == 0)
                {
                    attaches.Add(new IEDoc2FileAttach
                    {
                        AttachId = attach.AttachFileId, Edoc2File = file, AttachType = attach.AttachType, AttachTypeZhcn = attach.AttachTypeZhcn,
                        AttachTypeZhtw = attach.AttachTypeZhtw, AttachTypeEn = attach.AttachTypeEn, AttachTypeJa = attach.AttachTypeJa
                    });
                }
            }
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Attaches a file to the file once; InvalidArgument for an id of no file or of the file itself.
        /// </summary>
        public int CreateFileAttach(string token, int attachFileId, int attachType, int fileId)
        {
            if (attachFileId == fileId || _instance.DocumentManagement.GetFileById(attachFileId, out IEDoc2File attached) != 0)
            {
                return (int)EDocErrorCode.InvalidArgument;
            }
            if (_instance.DataProviderManager.DmsFileAttachDataProvider.QueryCount(a => a.FileId == fileId && a.AttachFileId == attachFileId) == 0)
            {
                _instance.DataProviderManager.DmsFileAttachDataProvider.Insert(new DmsFileAttachDataEntity { FileId = fileId, AttachFileId = attachFileId, AttachType = attachType });
            }
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Attaches the files (key: id, value: kind of attachment) to the file; stops at the first that fails.
        /// </summary>
        public int CreateFileAttachs(string token, int fileId, Hashtable attachs)
        {
            foreach (DictionaryEntry attach in attachs)
            {
                int result = CreateFileAttach(token, Convert.ToInt32(attach.Key), Convert.ToInt32(attach.Value), fileId);
                if (result != (int)EDocErrorCode.Success)
                {
                    return result;
                }
            }
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Names the kind of attachment of the file in each language, wherever it is attached.
        /// </summary>
        public int UpdateAttachByFileId(string attachFileId, string attachTypeZhcn, string attachTypeZhtw, string attachTypeEn, string attachTypeJa)
        {
            int.TryParse(attachFileId, out int id);
            foreach (DmsFileAttachDataEntity attach in _instance.DataProviderManager.DmsFileAttachDataProvider.Query(a => a.AttachFileId == id))
            {
                attach.AttachTypeZhcn = attachTypeZhcn;
                attach.AttachTypeZhtw = attachTypeZhtw;
                attach.AttachTypeEn = attachTypeEn;
                attach.AttachTypeJa = attachTypeJa;
                _instance.DataProviderManager.DmsFileAttachDataProvider.Update(attach);
            }
            return (int)EDocErrorCode.Success;
        }

        public int RemoveFileAttach(string token, int attachFileId, int fileId)
        {
            foreach (DmsFileAttachDataEntity attach in _instance.DataProviderManager.DmsFileAttachDataProvider.Query(a => a.FileId == fileId && a.AttachFileId == attachFileId))
            {
                _instance.DataProviderManager.DmsFileAttachDataProvider.Delete(attach);
            }
            return (int)EDocErrorCode.Success;
        }
    }
}
