/*
 * Holds a serializable list of per-file lock records, each giving a file id, the id of the file's
 * current operator, a creator name and a lock time.
 */
using System;
using System.Collections.Generic;

namespace MelvoZa.Core.Document
{
    [Serializable]
    public class Edoc2FileVdLock
    {
        /// <summary>
        /// 文件是否被锁定校验        
        /// </summary>       
        public List<FileVdLock> fileVdLock { get; set; }
    }

    public class FileVdLock
    {
        public int FileId { get; set; }

        public int FileCurrentOperatorId { get; set; }

        public string CreateName { get; set; }
        public DateTime LockTime { get; set; }
    }
}
