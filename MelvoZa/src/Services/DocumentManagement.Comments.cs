using System;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MelvoZa.Document;
using MelvoZa.Dto.Org;

namespace MelvoZa.Services
{
    /// <summary>
    /// The comments on folders and files (table DmsComment): a comment, or a reply to one of the same folder or
    /// file; its author or an administrator deletes it, with its replies.
    /// </summary>
    public partial class DocumentManagement
    {
        private const int FolderEntry = 1;
        private const int FileEntry = 2;

        public int AddFileComment(string token, int fileId, string content, bool anonymous, ref int commentId)
        {
            return AddFileComment(token, fileId, content, 0, anonymous, ref commentId);
        }

        public int AddFileComment(string token, int fileId, string content, int parentCommentId, bool anonymous, ref int commentId)
        {
            return GetFileEntity(fileId) == null ? EDoc2WebCode.DS_FileNotFound : AddComment(token, FileEntry, fileId, content, parentCommentId, anonymous, ref commentId);
        }

        public int AddFolderComment(string token, int folderId, string content, bool anonymous, ref int commentId)
        {
            return AddFolderComment(token, folderId, content, 0, anonymous, ref commentId);
        }

        public int AddFolderComment(string token, int folderId, string content, int parentCommentId, bool anonymous, ref int commentId)
        {
            return GetFolderEntity(folderId) == null ? EDoc2WebCode.DS_FolderNotFound : AddComment(token, FolderEntry, folderId, content, parentCommentId, anonymous, ref commentId);
        }

        public int DeleteFileComment(string token, int commentId)
        {
            return DeleteComment(token, FileEntry, commentId);
        }

        public int DeleteFolderComment(string token, int commentId)
        {
            return DeleteComment(token, FolderEntry, commentId);
        }

        /// <summary>
        /// One page (from 1) of the file's comments (those on its annotations left out), newest first, each with its
        /// replies (oldest first) when asked,
        /// and how many pages they make.
        /// </summary>
        public int GetFileCommentListByFileId(string token, int fileId, int pageNum, int pageSize, ref List<IEDoc2FileComment> comments, ref int totalPageNum, bool withReplies)
        {
            int result = CommentPage(token, FileEntry, fileId, c => c.AnnotationId == 0, pageNum, pageSize, out List<DmsCommentDataEntity> page, out List<DmsCommentDataEntity> replies, ref totalPageNum);
            comments = page?.Select(c => ToFileComment(c, withReplies ? replies : null)).ToList();
            return result;
        }

        /// <summary>
        /// One page (from 1) of the folder's comments, newest first, each with its replies (oldest first), and how
        /// many pages they make.
        /// </summary>
        public int GetFolderCommentListByFolderId(string token, int folderId, int pageNum, int pageSize, ref List<IEDoc2FolderComment> comments, ref int totalPageNum)
        {
            int result = CommentPage(token, FolderEntry, folderId, c => true, pageNum, pageSize, out List<DmsCommentDataEntity> page, out List<DmsCommentDataEntity> replies, ref totalPageNum);
            Func<DmsCommentDataEntity, IEDoc2FolderComment> convert = c => new IEDoc2FolderComment
            {
                CommentId = c.CommentId, FolderId = c.EntryId, ParentCommentId = c.ParentCommentId, Content = c.Content, Anonymous = c.Anonymous,
                CreatorId = c.Anonymous ? 0 : c.CreatorId, CreatorName = c.Anonymous ? string.Empty : c.CreatorName, CreateTime = c.CreateTime
            };
            comments = page?.Select(c =>
            {
                IEDoc2FolderComment comment = convert(c);
                comment.Replies = replies.Where(r => r.ParentCommentId == c.CommentId).Select(convert).ToList();
                return comment;
            }).ToList();
            return result;
        }

        /// <summary>
        /// Whether the user (by number) is a system administrator.
        /// </summary>
        public bool CheckUseradmin(string token, int userId)
        {
            return _instance.OrgnizationManagement.GetUserByIdentityId(userId, out UserInfo user) == (int)EDocErrorCode.Success
                && user != null && user.Role == UserRole.SystemAdministrator;
        }

        private IEDoc2FileComment ToFileComment(DmsCommentDataEntity c, List<DmsCommentDataEntity> replies)
        {
            return new IEDoc2FileComment
            {
                CommentId = c.CommentId, FileId = c.EntryId, FileVerId = c.FileVerId, AnnotationId = c.AnnotationId, ParentCommentId = c.ParentCommentId, Content = c.Content,
                Anonymous = c.Anonymous, CreatorId = c.Anonymous ? 0 : c.CreatorId, CreatorName = c.Anonymous ? string.Empty : c.CreatorName, CreateTime = c.CreateTime,
                Replies = replies?.Where(r => r.ParentCommentId == c.CommentId).Select(r => ToFileComment(r, null)).ToList()
            };
        }

        private int AddComment(string token, int entryType, int entryId, string content, int parentCommentId, bool anonymous, ref int commentId, int annotationId = 0, int fileVerId = 0)
        {
            int result = _instance.OrgnizationManagement.GetCurrentUserInfo(token, out UserInfo user);
            if (result != (int)EDocErrorCode.Success)
            {
                return result;
            }
            if (string.IsNullOrWhiteSpace(content))
            {
                return (int)EDocErrorCode.InvalidArgument;
            }
            if (parentCommentId != 0 && _instance.DataProviderManager.DmsCommentDataProvider.QueryCount(c => c.CommentId == parentCommentId && c.EntryType == entryType && c.EntryId == entryId) == 0)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            var comment = new DmsCommentDataEntity
            {
                EntryType = entryType,
                EntryId = entryId,
                ParentCommentId = parentCommentId,
                AnnotationId = annotationId,
                FileVerId = fileVerId,
                Content = content,
                Anonymous = anonymous,
                CreatorId = user.IdentityId,
                CreatorName = user.Name,
                CreateTime = DateTime.Now
            };
            commentId = Convert.ToInt32(_instance.DataProviderManager.DmsCommentDataProvider.Insert(comment));
            return result;
        }

        private int DeleteComment(string token, int entryType, int commentId)
        {
            return DeleteComment(token, entryType, commentId, out _);
        }

        private int DeleteComment(string token, int entryType, int commentId, out DmsCommentDataEntity comment)
        {
            comment = null;
            int result = _instance.OrgnizationManagement.GetCurrentUserInfo(token, out UserInfo user);
            if (result != (int)EDocErrorCode.Success)
            {
                return result;
            }
            comment = _instance.DataProviderManager.DmsCommentDataProvider.SelectFirstOrDefault(c => c.CommentId == commentId && c.EntryType == entryType);
            if (comment == null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            if (comment.CreatorId != user.IdentityId && user.Role != UserRole.SystemAdministrator)
            {
                return EDoc2WebCode.DS_AccessDenyed;
            }
            foreach (DmsCommentDataEntity reply in _instance.DataProviderManager.DmsCommentDataProvider.Query(c => c.ParentCommentId == commentId))
            {
                _instance.DataProviderManager.DmsCommentDataProvider.Delete(reply);
            }
            _instance.DataProviderManager.DmsCommentDataProvider.Delete(comment);
            return result;
        }

        private int CommentPage(string token, int entryType, int entryId, Func<DmsCommentDataEntity, bool> which, int pageNum, int pageSize, out List<DmsCommentDataEntity> page, out List<DmsCommentDataEntity> replies, ref int totalPageNum)
        {
            page = null;
            replies = null;
            int result = CheckToken(token);
            if (result != (int)EDocErrorCode.Success)
            {
                return result;
            }
            List<DmsCommentDataEntity> all = _instance.DataProviderManager.DmsCommentDataProvider.Query(c => c.EntryType == entryType && c.EntryId == entryId).Where(which).ToList();
            List<DmsCommentDataEntity> top = all.Where(c => c.ParentCommentId == 0).OrderByDescending(c => c.CommentId).ToList();
            pageSize = pageSize > 0 ? pageSize : Math.Max(1, top.Count);
            totalPageNum = (top.Count + pageSize - 1) / pageSize;
            page = top.Skip((Math.Max(pageNum, 1) - 1) * pageSize).Take(pageSize).ToList();
            replies = all.Where(c => c.ParentCommentId != 0).OrderBy(c => c.CommentId).ToList();
            return result;
        }
    }
}
