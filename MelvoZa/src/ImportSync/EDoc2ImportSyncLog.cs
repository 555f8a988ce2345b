using System;

namespace MelvoZa.ImportSync
{
    /// <summary>
    /// What a run did with one file of the source tree: the file it made (FileId) or why it failed.
    /// </summary>
    public class EDoc2ImportSyncLog
    {
        public string LogId { get; set; }

        public int PlanId { get; set; }

        public int TaskId { get; set; }

        /// <summary>
        /// The file's path under the target folder's path of names.
        /// </summary>
        public string FilePath { get; set; }

        public int FileId { get; set; }

        public bool IsSuccess { get; set; }

        public string Message { get; set; }

        public DateTime CreateTime { get; set; }
    }
}
