using System;

namespace MelvoZa.Log
{
    /// <summary>
    /// One operation of a user in the operation log: what was done (OptType, LogOperationType) to which
    /// entry (the source) in which folder (its parent), and to what (the destination).
    /// </summary>
    public interface ILogOperation
    {
        int OptId { get; set; }

        int OptType { get; set; }

        int OptResult { get; set; }

        DateTime OptTime { get; set; }

        string OptContent { get; set; }

        int OptSourceId { get; set; }

        string OptSourceName { get; set; }

        int OptSourceParentId { get; set; }

        string OptSourceParentName { get; set; }

        int OptDestId { get; set; }

        string OptDestName { get; set; }

        int UserId { get; set; }

        string UserRealName { get; set; }

        string IP { get; set; }

        string PermCateName { get; set; }

        string OrgPermCateName { get; set; }

        string FolderPathName { get; set; }

        string DeptName { get; set; }
    }
}
