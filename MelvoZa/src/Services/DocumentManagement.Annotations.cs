using System.Collections.Generic;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MelvoZa.Document;
using MelvoZa.Dto.Org;

namespace MelvoZa.Services
{
    /// <summary>
    /// The comments on annotations: file comments (table DmsComment) of the annotation's file and version. The
    /// first comment of an annotation says what it is about; the others reply to it or to one another, each kept
    /// under the comment its thread began with.
    /// </summary>
    public partial class DocumentManagement
    {
        public int AddAnnotationComment(string token, int annotationId, string content, bool anonymous, int replyToCommentId, out int commentId, out int parentCommentId)
        {
            commentId = -1;
            parentCommentId = 0;
            DmsAnnotationDataEntity annotation = _instance.DataProviderManager.DmsAnnotationDataProvider.SelectByPrimaryKeys(annotationId);
            if (annotation == null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            DmsCommentDataEntity replyTo = _instance.DataProviderManager.DmsCommentDataProvider.SelectFirstOrDefault(c => c.CommentId == replyToCommentId && c.AnnotationId == annotationId);
            parentCommentId = replyTo == null ? 0 : replyTo.ParentCommentId == 0 ? replyTo.CommentId : replyTo.ParentCommentId;
            return AddComment(token, FileEntry, annotation.FileId, content, parentCommentId, anonymous, ref commentId, annotationId, annotation.FileVerId);
        }

        /// <summary>
        /// The annotation's comments, oldest first.
        /// </summary>
        public int GetAnnotationCommentListByAnnotationId(string token, int annotationId, out List<IEDoc2FileComment> comments)
        {
            comments = null;
            int result = CheckToken(token);
            if (result == (int)EDocErrorCode.Success)
            {
                comments = AnnotationComments(annotationId).Select(c => ToFileComment(c, null)).ToList();
            }
            return result;
        }

        public int GetAnnotationCommentFirstByAnnotationId(string token, int annotationId, out IEDoc2FileComment comment)
        {
            comment = null;
            int result = CheckToken(token);
            DmsCommentDataEntity first = AnnotationComments(annotationId).FirstOrDefault(c => c.ParentCommentId == 0);
            if (result == (int)EDocErrorCode.Success && first != null)
            {
                comment = ToFileComment(first, null);
            }
            return result;
        }

        /// <summary>
        /// A page (from 1) of the comments on the file as a whole and on that version of it (its annotations' among
        /// them), newest first, each with its replies, and how many pages they make.
        /// </summary>
        public int GetFileCommentListContainsAnnotation(string token, int fileId, int fileVerId, int pageNum, int pageSize, out List<IEDoc2FileComment> comments, out int totalPageNum)
        {
            totalPageNum = 0;
            int result = CommentPage(token, FileEntry, fileId, c => c.FileVerId == 0 || c.FileVerId == fileVerId, pageNum, pageSize, out List<DmsCommentDataEntity> page, out List<DmsCommentDataEntity> replies, ref totalPageNum);
            comments = page?.Select(c => ToFileComment(c, replies)).ToList();
            return result;
        }

        /// <summary>
        /// As GetFileCommentListContainsAnnotation, for the file's current version; and the file.
        /// </summary>
        public int GetFileCommentListContainsAnnotationByFileId(string token, int fileId, int pageNum, int pageSize, out List<IEDoc2FileComment> comments, out int totalPageNum, out IEDoc2File file)
        {
            comments = null;
            totalPageNum = 0;
            int result = GetFileById(token, fileId, out file);
            return result != (int)EDocErrorCode.Success ? result : GetFileCommentListContainsAnnotation(token, fileId, file.FileCurVerId, pageNum, pageSize, out comments, out totalPageNum);
        }

        public int DeleteAnnotationComment(string token, int commentId, out int annotationId)
        {
            int result = DeleteComment(token, FileEntry, commentId, out DmsCommentDataEntity comment);
            annotationId = comment?.AnnotationId ?? 0;
            return result;
        }

        /// <summary>
        /// Changes the text of the annotation's first comment (its author's or an administrator's), or adds it.
        /// </summary>
        public int EditAnnotationFirstComment(string token, int annotationId, string content, out int commentId)
        {
            commentId = -1;
            DmsCommentDataEntity first = AnnotationComments(annotationId).FirstOrDefault(c => c.ParentCommentId == 0);
            if (first == null)
            {
                return AddAnnotationComment(token, annotationId, content, false, 0, out commentId, out _);
            }
            int result = _instance.OrgnizationManagement.GetCurrentUserInfo(token, out UserInfo user);
            if (result == (int)EDocErrorCode.Success && first.CreatorId != user.IdentityId && user.Role != UserRole.SystemAdministrator)
            {
                result = EDoc2WebCode.DS_AccessDenyed;
            }
            if (result == (int)EDocErrorCode.Success)
            {
                first.Content = content;
                _instance.DataProviderManager.DmsCommentDataProvider.Update(first);
                commentId = first.CommentId;
            }
            return result;
        }

        /// <summary>
        /// The replies to the comment, oldest first.
        /// </summary>
        public int GetCommentReplies(string token, int commentId, out List<IEDoc2FileComment> comments)
        {
            comments = null;
            int result = CheckToken(token);
            if (result == (int)EDocErrorCode.Success)
            {
                comments = _instance.DataProviderManager.DmsCommentDataProvider.Query(c => c.ParentCommentId == commentId).OrderBy(c => c.CommentId).Select(c => ToFileComment(c, null)).ToList();
            }
            return result;
        }

        private List<DmsCommentDataEntity> AnnotationComments(int annotationId)
        {
            return _instance.DataProviderManager.DmsCommentDataProvider.Query(c => c.AnnotationId == annotationId && annotationId != 0).OrderBy(c => c.CommentId).ToList();
        }
    }
}
