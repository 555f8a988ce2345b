using System.Collections.Generic;
using MelvoZa.Document;

namespace MelvoZa.Services
{
    public partial interface IDocumentManagement
    {
        int AddFileComment(string token, int fileId, string content, bool anonymous, ref int commentId);

        int AddFileComment(string token, int fileId, string content, int parentCommentId, bool anonymous, ref int commentId);

        int AddFolderComment(string token, int folderId, string content, bool anonymous, ref int commentId);

        int AddFolderComment(string token, int folderId, string content, int parentCommentId, bool anonymous, ref int commentId);

        int DeleteFileComment(string token, int commentId);

        int DeleteFolderComment(string token, int commentId);

        int GetFileCommentListByFileId(string token, int fileId, int pageNum, int pageSize, ref List<IEDoc2FileComment> comments, ref int totalPageNum, bool withReplies);

        int GetFolderCommentListByFolderId(string token, int folderId, int pageNum, int pageSize, ref List<IEDoc2FolderComment> comments, ref int totalPageNum);

        bool CheckUseradmin(string token, int userId);

        int GetFileOfflinePerm(string token, int fileId, out bool offlineEnable);
    }
}
