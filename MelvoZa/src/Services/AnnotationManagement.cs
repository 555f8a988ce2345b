using System;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Api.Document.Annotations;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MelvoZa.Document;
using MelvoZa.Dto.Org;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MelvoZa.Services
{
    /// <summary>
    /// The annotations of file versions (table DmsAnnotation): sections drawn on a page, given and answered as JSON
    /// objects ({"id", "fileId", "fileVerId", "pageIndex", and where and how they are drawn}), and annotations with
    /// contents. Any signed-in user adds one; its author or an administrator changes or deletes it.
    /// </summary>
    public class AnnotationManagement : EDoc2ServiceBase, IAnnotationManagement, IBaseManagement
    {
        /// <summary>
        /// Stores the section; the section with its id, or null when the token or the JSON is refused.
        /// </summary>
        public object AddAnnotation(string token, string sectionJson)
        {
            if (_instance.OrgnizationManagement.GetCurrentUserInfo(token, out UserInfo user) != (int)EDocErrorCode.Success || !TryParse(sectionJson, out JObject section))
            {
                return null;
            }
            var entity = new DmsAnnotationDataEntity
            {
                FileId = (int?)section["fileId"] ?? 0,
                FileVerId = (int?)section["fileVerId"] ?? 0,
                PageIndex = (int?)section["pageIndex"] ?? 0,
                Type = (int?)section["type"] ?? 0,
                UserId = user.IdentityId,
                Creation = DateTime.Now
            };
            _instance.DataProviderManager.DmsAnnotationDataProvider.Insert(entity);
            section["id"] = entity.AnnotationId;
            entity.SectionJson = section.ToString(Formatting.None);
            _instance.DataProviderManager.DmsAnnotationDataProvider.Update(entity);
            return section;
        }

        /// <summary>
        /// Sets the values the JSON gives (its size and location) on the section of its "id"; the section, or null.
        /// </summary>
        public object EditAnnotationSizeAndLocation(string token, string sectionJson)
        {
            if (!TryParse(sectionJson, out JObject changes) || Own(token, (int?)changes["id"] ?? 0, out DmsAnnotationDataEntity entity) != (int)EDocErrorCode.Success || entity.SectionJson == null)
            {
                return null;
            }
            JObject section = JObject.Parse(entity.SectionJson);
            section.Merge(changes);
            section["id"] = entity.AnnotationId;
            entity.SectionJson = section.ToString(Formatting.None);
            entity.PageIndex = (int?)section["pageIndex"] ?? entity.PageIndex;
            _instance.DataProviderManager.DmsAnnotationDataProvider.Update(entity);
            return section;
        }

        /// <summary>
        /// The sections of the version (of the page, when pageIndex is a number), oldest first.
        /// </summary>
        public object GetAnnotationJson(string token, string fileVerId, string pageIndex)
        {
            if (_instance.OrgnizationManagement.GetCurrentUserInfo(token, out _) != (int)EDocErrorCode.Success || !int.TryParse(fileVerId, out int verId))
            {
                return new List<JObject>();
            }
            bool onePage = int.TryParse(pageIndex, out int page);
            return _instance.DataProviderManager.DmsAnnotationDataProvider.Query(a => a.FileVerId == verId && a.SectionJson != null)
                .Where(a => !onePage || a.PageIndex == page).OrderBy(a => a.AnnotationId).Select(a => JObject.Parse(a.SectionJson)).ToList();
        }

        /// <summary>
        /// Deletes the annotation with its comments; whether it was deleted.
        /// </summary>
        public object DeleteAnnotation(string token, string sectionId)
        {
            int.TryParse(sectionId, out int id);
            if (Own(token, id, out DmsAnnotationDataEntity entity) != (int)EDocErrorCode.Success)
            {
                return false;
            }
            foreach (DmsCommentDataEntity comment in _instance.DataProviderManager.DmsCommentDataProvider.Query(c => c.AnnotationId == id))
            {
                _instance.DataProviderManager.DmsCommentDataProvider.Delete(comment);
            }
            _instance.DataProviderManager.DmsAnnotationDataProvider.Delete(entity);
            return true;
        }

        /// <summary>
        /// Adds the annotation (Id 0) to its version, or changes the type and contents of the one of its Id.
        /// </summary>
        public int AddOrUpdateAnnotationExts(string token, AnnotationExts annotation)
        {
            DmsAnnotationDataEntity entity;
            int result = annotation.Id == 0 ? _instance.OrgnizationManagement.GetCurrentUserInfo(token, out _) : Own(token, annotation.Id, out entity);
            if (result != (int)EDocErrorCode.Success)
            {
                return result;
            }
            if (annotation.Id == 0)
            {
                if (_instance.DataProviderManager.DmsFileVerDataProvider.SelectByPrimaryKeys(annotation.FileVerId) == null)
                {
                    return EDoc2WebCode.DS_FileNotFound;
                }
                entity = new DmsAnnotationDataEntity { FileId = annotation.FileId, FileVerId = annotation.FileVerId, UserId = annotation.UserId, Creation = annotation.Creation };
            }
            else
            {
                entity = _instance.DataProviderManager.DmsAnnotationDataProvider.SelectByPrimaryKeys(annotation.Id);
            }
            entity.Type = annotation.Type;
            entity.AnnotationDesc = annotation.Contents?.AnnotationDesc;
            entity.Captures = annotation.Contents?.Captures;
            entity.Processors = JsonConvert.SerializeObject(annotation.Contents?.Processors ?? new List<Processor>());
            entity.Metadatas = annotation.Contents?.Metadatas;
            if (annotation.Id == 0)
            {
                _instance.DataProviderManager.DmsAnnotationDataProvider.Insert(entity);
            }
            else
            {
                _instance.DataProviderManager.DmsAnnotationDataProvider.Update(entity);
            }
            return result;
        }

        public int GetAnnotations(string token, QueryRequest request, out List<AnnotationExts> data, out int count)
        {
            data = null;
            count = 0;
            int result = _instance.OrgnizationManagement.GetCurrentUserInfo(token, out _);
            if (result != (int)EDocErrorCode.Success)
            {
                return result;
            }
            DateTime since = request.LastDays < 0 ? DateTime.MinValue : DateTime.Now.AddDays(-request.LastDays);
            List<DmsAnnotationDataEntity> found = _instance.DataProviderManager.DmsAnnotationDataProvider.Query(a => a.FileId == request.FileId && a.FileVerId == request.FileVerId && a.SectionJson == null)
                .Where(a => (request.AnnotationType < 0 || a.Type == request.AnnotationType) && (request.CreatorId < 0 || a.UserId == request.CreatorId) && a.Creation >= since
                    && (string.IsNullOrEmpty(request.AnnotationDesc) || (a.AnnotationDesc ?? string.Empty).Contains(request.AnnotationDesc)))
                .ToList();
            Func<DmsAnnotationDataEntity, object> key = request.OrderBy == "Type" ? a => a.Type : request.OrderBy == "UserId" ? a => a.UserId : a => a.Creation;
            count = found.Count;
            data = (request.Descending ? found.OrderByDescending(key) : found.OrderBy(key)).ThenBy(a => a.AnnotationId)
                .Skip((Math.Max(request.PageIndex, 1) - 1) * request.PageSize).Take(request.PageSize).Select(ToAnnotation).ToList();
            return result;
        }

        /// <summary>
        /// As GetAnnotations, each annotation with its comments (oldest first).
        /// </summary>
        public int GetAnnotationsContainFileComment(string token, QueryRequest request, out List<AnnotationExts> data, out int count)
        {
            int result = GetAnnotations(token, request, out data, out count);
            foreach (AnnotationExts annotation in data ?? new List<AnnotationExts>())
            {
                _instance.DocumentManagement.GetAnnotationCommentListByAnnotationId(token, annotation.Id, out List<IEDoc2FileComment> comments);
                annotation.Comments = comments;
            }
            return result;
        }

        public AnnotationExts GetAnnotationExtsById(int annotationId)
        {
            DmsAnnotationDataEntity entity = _instance.DataProviderManager.DmsAnnotationDataProvider.SelectByPrimaryKeys(annotationId);
            return entity == null ? null : ToAnnotation(entity);
        }

        /// <summary>
        /// The annotation, when the token's user wrote it or is an administrator: else DS_AccessDenyed, or
        /// Unsuccessful when there is none.
        /// </summary>
        private int Own(string token, int annotationId, out DmsAnnotationDataEntity entity)
        {
            entity = _instance.DataProviderManager.DmsAnnotationDataProvider.SelectByPrimaryKeys(annotationId);
            int result = _instance.OrgnizationManagement.GetCurrentUserInfo(token, out UserInfo user);
            if (result == (int)EDocErrorCode.Success && entity == null)
            {
                result = (int)EDocErrorCode.Unsuccessful;
            }
            if (result == (int)EDocErrorCode.Success && entity.UserId != user.IdentityId && user.Role != UserRole.SystemAdministrator)
            {
                result = EDoc2WebCode.DS_AccessDenyed;
            }
            return result;
        }

        private static AnnotationExts ToAnnotation(DmsAnnotationDataEntity a)
        {
            return new AnnotationExts
            {
                Id = a.AnnotationId, FileId = a.FileId, FileVerId = a.FileVerId, Creation = a.Creation, UserId = a.UserId, Type = a.Type,
                Contents = new AnnotationContentExts
                {
                    AnnotationDesc = a.AnnotationDesc, Captures = a.Captures, Metadatas = a.Metadatas,
                    Processors = string.IsNullOrEmpty(a.Processors) ? new List<Processor>() : JsonConvert.DeserializeObject<List<Processor>>(a.Processors)
                }
            };
        }

        private static bool TryParse(string json, out JObject value)
        {
            try
            {
                value = JObject.Parse(json ?? string.Empty);
                return true;
            }
            catch (JsonReaderException)
            {
                value = null;
                return false;
            }
        }
    }
}
