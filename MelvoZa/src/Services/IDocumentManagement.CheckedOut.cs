using System;
using System.Collections.Generic;
using MelvoZa.Document;

namespace MelvoZa.Services
{
    /// <summary>
    /// The checked-out files, a file's last change and the permission on its attachments.
    /// </summary>
    public partial interface IDocumentManagement
    {
        int GetAllCheckedoutFile(string token, out List<IEDoc2File> files);

        int GetAllCheckedoutFile(string token, string sortField, bool sortDesc, out List<IEDoc2File> files);

        int GetAllAdminCheckoutFile(string token, int pageNum, int pageSize, out int totalCount, out List<IEDoc2File> files);

        int GetAllAdminCheckoutFile(string token, int pageNum, int pageSize, ref int totalCount, int lockerId, string fileName, string sortType, bool sortDesc, DateTime startDate, DateTime endDate, out List<IEDoc2File> files);

        int UpdateFileModifyOperator(string token, int fileId);

        int CalculateFileAttachsPerm(string token, int fileId, ref int permission);
    }
}
