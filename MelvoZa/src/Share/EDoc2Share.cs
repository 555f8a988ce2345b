using System;
using System.Collections.Generic;

namespace MelvoZa.Share
{
    /// <summary>
    /// A share: the files and folders (EDoc2ShareDocList) that user UserId shares with the members, with the
    /// permission bits (1 preview, 2 download, 4 print) from ShareBeginTime to ShareEndTime; its id is the code of its
    /// link.
    /// </summary>
    public class EDoc2Share
    {
        public int ShareId { get; set; }

        public int UserId { get; set; }

        public string UserName { get; set; }

        public string ShareName { get; set; }

        public int SharePermission { get; set; }

        public DateTime ShareBeginTime { get; set; }

        public DateTime ShareEndTime { get; set; }

        public DateTime ShareTime { get; set; }

        public string ShareSp1 { get; set; }

        public List<EDoc2ShareDoc> EDoc2ShareDocList { get; set; } = new List<EDoc2ShareDoc>();

        public List<EDoc2ShareMember> EDoc2ShareMemberList { get; set; } = new List<EDoc2ShareMember>();
    }

    /// <summary>
    /// A file (EntryType 2) or folder (EntryType 1) of a share.
    /// </summary>
    public class EDoc2ShareDoc
    {
        public int ShareId { get; set; }

        public int EntryId { get; set; }

        public string EntryName { get; set; }

        public int EntryType { get; set; }
    }

    /// <summary>
    /// A user, department, position or group a share is given to.
    /// </summary>
    public class EDoc2ShareMember
    {
        public int ShareId { get; set; }

        public int MemberId { get; set; }

        public string MemberName { get; set; }

        public int MemberType { get; set; }
    }

    /// <summary>
    /// The kinds of EDoc2ShareDoc.EntryType.
    /// </summary>
    public enum EDoc2ShareDocEntryType
    {
        EDoc2Folder = 1,
        EDoc2File = 2
    }
}
