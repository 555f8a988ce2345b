using System;

namespace MelvoZa.Document
{
    /// <summary>
    /// A permission a user holds on a folder (Type 1) or file (Type 2), through a member (the user, a department,
    /// position or group), as "my permissions" lists it.
    /// </summary>
    public class IEDoc2UserPermRecord
    {
        public int Id { get; set; }

        public int Type { get; set; }

        public string Name { get; set; }

        public int Perm { get; set; }

        public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; }

        public int UserId { get; set; }

        public int PermFolders { get; set; }

        public int PermFiles { get; set; }

        public int PermFileVers { get; set; }

        public int PermFileAttachs { get; set; }

        public int ParentFolderId { get; set; }

        public int MemberType { get; set; }

        public int MemberId { get; set; }

        public string MemberName { get; set; }
    }
}
