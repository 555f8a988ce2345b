using System;
using MelvoZa.Website;

namespace MelvoZa.FileConflict
{
    /// <summary>
    /// A file conflict a client met: a user's copy (the conflict file) of an original file's version that could
    /// not be saved over it.
    /// </summary>
    public class IEDoc2FileConflict
    {
        public int ConflictId { get; set; }

        public int UserId { get; set; }

        public int OriginalFileId { get; set; }

        public int OriginalFileVerId { get; set; }

        public string ClientIP { get; set; }

        public EDoc2ApiConst.ConflictClientType ClientType { get; set; }

        public string MacAddress { get; set; }

        public int ConflictFileId { get; set; }

        public EDoc2ApiConst.ConflictType ConflictType { get; set; }

        public DateTime ConflictCreateTime { get; set; }
    }
}
