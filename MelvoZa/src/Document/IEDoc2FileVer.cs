using System;

namespace MelvoZa.Document
{
    /// <summary>
    /// A version of a file.
    /// </summary>
    public class IEDoc2FileVer
    {
        public int File_VerId { get; set; }

        public int File_Id { get; set; }

        public string File_VerName { get; set; }

        public string File_VerExtName { get; set; }

        public long File_Size { get; set; }

        public int File_VerNum { get; set; }

        public int File_SubVerNum { get; set; }

        public string File_Remark { get; set; }

        public int File_CreateOperator { get; set; }

        public DateTime File_CreateTime { get; set; }

        /// <summary>
        /// The storage directory that holds the version's content.
        /// </summary>
        public int Dir_Id { get; set; }

        /// <summary>
        /// The name of the version's content in a storage directory, where it has one.
        /// </summary>
        public string FilePhyStorageName { get; set; }

        public int File_CreateType { get; set; }

        public int FileVerCreateType { get; set; }

        /// <summary>
        /// The version's number as shown: "major.minor".
        /// </summary>
        public string File_VerCode { get; set; }

        public int File_UpdateType { get; set; }

        public bool IsNewStorage { get; set; }
    }
}
