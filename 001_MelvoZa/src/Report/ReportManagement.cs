using System;

namespace MelvoZa.Report
{
    /// <summary>
    /// The reports that the report service builds whole, as text in the user's language.
    /// </summary>
    public class ReportManagement
    {
        private readonly IEDoc2Instance instance;

        public ReportManagement(IEDoc2Instance instance)
        {
            this.instance = instance;
        }

        public int FolderPermission1(string token, int folderId, int permCateId, int recursive, string language, out string data)
        {
            throw new NotImplementedException();
        }

        public int FolderPermission2(string token, int folderId, int recursive, string language, out string data)
        {
            throw new NotImplementedException();
        }

        public int UserMenuPermission(string token, int folderId, int deptId, int permCateId, int recursive, int[] userIds, out string data, string language)
        {
            throw new NotImplementedException();
        }

        public int GetReportList(string token, int reportType, int status, int operationId, int pageSize, int pageIndex, out int totalNumber, out System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, object>> reports)
        {
            throw new NotImplementedException();
        }

        public int DeleteReport(string token, int reportId)
        {
            throw new NotImplementedException();
        }

        public int GetReportProgress(string token, string taskId, out string callBack)
        {
            throw new NotImplementedException();
        }
    }
}
