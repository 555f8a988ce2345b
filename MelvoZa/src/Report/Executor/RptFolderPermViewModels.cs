using System.Collections.Generic;

namespace MelvoZa.Report.Executor
{
    /// <summary>
    /// A row of the folder permission report: a member's permission on a folder.
    /// </summary>
    public class RptFolderPermGetCurFolderPermissionResultViewModel
    {
        public string DirPath { get; set; }

        public string PermisionName { get; set; }

        public int PermisionId { get; set; }

        public string UserName { get; set; }

        public string ValidTime { get; set; }

        public string MemberName { get; set; }

        public string MemberType { get; set; }

        public string ExpiredTime { get; set; }

        public string StartTime { get; set; }
    }

    /// <summary>
    /// A row of the folder permission detail report: a folder and, by permission set, who holds it there.
    /// </summary>
    public class RptFolderPermGetCurFolderPermissionWithDetailViewModel
    {
        public string FolderPath { get; set; }

        public List<PPToP_viewmodel> FolderPagerModelList { get; set; }
    }

    /// <summary>
    /// The members holding one permission set, joined by ','.
    /// </summary>
    public class PPToP_viewmodel
    {
        public int PerimCateId { get; set; }

        public string personNames { get; set; }
    }

    /// <summary>
    /// A folder and, by permission set id, the members holding it there.
    /// </summary>
    public class FolderMemberPerm
    {
        public string FolderPath { get; set; }

        public Dictionary<int, string> FolderPermList { get; set; }
    }
}
