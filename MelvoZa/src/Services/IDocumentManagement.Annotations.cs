using System.Collections.Generic;
using MelvoZa.Document;

namespace MelvoZa.Services
{
    public partial interface IDocumentManagement
    {
        int AddAnnotationComment(string token, int annotationId, string content, bool anonymous, int replyToCommentId, out int commentId, out int parentCommentId);

        int GetAnnotationCommentListByAnnotationId(string token, int annotationId, out List<IEDoc2FileComment> comments);

        int GetAnnotationCommentFirstByAnnotationId(string token, int annotationId, out IEDoc2FileComment comment);

        int GetFileCommentListContainsAnnotation(string token, int fileId, int fileVerId, int pageNum, int pageSize, out List<IEDoc2FileComment> comments, out int totalPageNum);

        int GetFileCommentListContainsAnnotationByFileId(string token, int fileId, int pageNum, int pageSize, out List<IEDoc2FileComment> comments, out int totalPageNum, out IEDoc2File file);

        int DeleteAnnotationComment(string token, int commentId, out int annotationId);

        int EditAnnotationFirstComment(string token, int annotationId, string content, out int commentId);

        int GetCommentReplies(string token, int commentId, out List<IEDoc2FileComment> comments);
    }
}
