using System;
using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A share (table DmsShare); its files and folders are rows of DmsShareDoc, its members rows of DmsShareMember.
    /// </summary>
    public class DmsShareDataEntity
    {
        [Key]
        public int ShareId { get; set; }

        public int UserId { get; set; }

        public string UserName { get; set; }

        public string ShareName { get; set; }

        public int SharePermission { get; set; }

        public DateTime ShareBeginTime { get; set; }

        public DateTime ShareEndTime { get; set; }

        public DateTime ShareTime { get; set; }

        public string ShareSp1 { get; set; }
    }

    public class DmsShareDocDataEntity
    {
        [Key]
        public int Id { get; set; }

        public int ShareId { get; set; }

        public int EntryId { get; set; }

        public string EntryName { get; set; }

        public int EntryType { get; set; }
    }

    public class DmsShareMemberDataEntity
    {
        [Key]
        public int Id { get; set; }

        public int ShareId { get; set; }

        public int MemberId { get; set; }

        public string MemberName { get; set; }

        public int MemberType { get; set; }
    }
}
