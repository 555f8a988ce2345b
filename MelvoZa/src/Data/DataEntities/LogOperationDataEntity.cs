using System;
using System.ComponentModel.DataAnnotations;
using MelvoZa.Log;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// The operation log (table LogOperation).
    /// </summary>
    public class LogOperationDataEntity : ILogOptDesc
    {
        [Key]
        public int OptId { get; set; }

        public int OptType { get; set; }

        public int OptResult { get; set; }

        public DateTime OptTime { get; set; }

        [StringLength(2000)]
        public string OptContent { get; set; }

        public int OptSourceId { get; set; }

        public string OptSourceName { get; set; }

        public int OptSourceParentId { get; set; }

        public string OptSourceParentName { get; set; }

        public int OptDestId { get; set; }

        public string OptDestName { get; set; }

        public int UserId { get; set; }

        public string UserRealName { get; set; }

        public string IP { get; set; }

        public string PermCateName { get; set; }

        public string OrgPermCateName { get; set; }

        public string FolderPathName { get; set; }

        public string DeptName { get; set; }
    }
}
