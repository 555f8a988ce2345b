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
    }
}
