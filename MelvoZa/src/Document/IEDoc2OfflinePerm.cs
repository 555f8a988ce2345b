using System;
using MelvoZa.PermCtrl.DocPerm;

namespace MelvoZa.Document
{
    /// <summary>
    /// An offline permission of a member on a folder or file ("FOLDEROFFLINE" / "FILEOFFLINE").
    /// </summary>
    public class IEDoc2OfflinePerm
    {
        public string PermId { get; set; }

        public int MemberId { get; set; }

        public int MemberType { get; set; }

        public string MemberName { get; set; }

        public int ObjectId { get; set; }

        public string ObjectType { get; set; }

        public DateTime PermissionBegin { get; set; }

        public DateTime PermissionEnd { get; set; }

        public int PermData { get; set; }

        public string PermissionStr { get; set; }

        public string OriginalPermCateId { get; set; }

        public string OriginalPermissionStr { get; set; }

        public int OriginalPermData { get; set; }

        public DateTime OriginalExpiredTime { get; set; }

        public DateTime OriginalStartTime { get; set; }

        public DocPermissionState state { get; set; }
    }

    /// <summary>
    /// The offline permission the handlers create.
    /// </summary>
    public class EDoc2OfflinePerm : IEDoc2OfflinePerm
    {
    }
}
