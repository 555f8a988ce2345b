using System;
using System.Collections.Generic;
using MelvoZa.Log;

namespace MelvoZa.Services
{
    /// <summary>
    /// Operation logs.
    /// </summary>
    public interface ILogManagement
    {
        int GetPublishFileDownloadCount(int fileId, string publishCode);

        int GetFilePublishPreviewCount(int fileId, string publishCode);

        int GetCurUserId(string token, out int userId);

        void InsertLogOperation(string token, LogOperationType optType, int sourceId, string sourceName, int sourceParentId, string sourceParentName, string optContent, string destName = null);

        int GetLogOperationByCondition(string token, int page, int pageSize, ref int pageCount, ref int totalCount, int optId, string destName, int destId, int sourceId, string sourceName, int optResult, string optSourceParentName, DateTime optStart, DateTime optEnd, string optType, int userId, string optContent, ref List<ILogOperation> logOperations);

        int GetDocOperationLogs(string token, int entryType, int entryId, int pageNum, int pageSize, ref int realPageSize, out int totalCount, out List<ILogOperation> logs);

        int GetOptDescLogs(string token, int pageNum, int pageSize, string userRealNames, string fileName, string optTypes, out int totalCount, out List<ILogOptDesc> logs);

        void InsertLogLogin(string account, string ip, int clientType, LogLoginResult loginResult);

        int GetAllLoginList(int pageNum, int pageSize, out int pageCount, out int searchCount, out List<ILogLogin> lists);

        int LogSearch(string loginName, DateTime startDate, DateTime endDate, int briefEntry, int pageNum, int pageSize, out int pageCount, out int searchCount, out List<ILogLogin> list);

        void InsertManagerOptLog(string token, string moduleName, string optType, string optDesc);

        void InsertSystemLog(int userIdentityId, MelvoZa.Dto.Org.SystemLogOptModuelEnum module, MelvoZa.Dto.Org.SystemLogOptTypeEnum optType, object oldValue, object newValue);

        int GetManagerOptLogs(LogManagerOptDecSearchInfo searchInfo, out int searchTotalCount, out IList<LogManagerOptDesc> logs);
    }
}
