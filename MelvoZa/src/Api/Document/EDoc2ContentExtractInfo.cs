using System;

namespace MelvoZa.Api.Document
{
    /// <summary>
    /// A task of extracting a file version's text: which version, of what kind, its state (0 waiting, 1 taken
    /// by an extractor, 2 done, 3 failed), and the text it gave.
    /// </summary>
    public class EDoc2ContentExtractInfo
    {
        public int Id { get; set; }

        public int FileId { get; set; }

        public int FileVerId { get; set; }

        public int RegionId { get; set; }

        public int ExtractType { get; set; }

        public int ExtractState { get; set; }

        public string Content { get; set; }

        public DateTime CreateTime { get; set; }

        public DateTime? StartTime { get; set; }

        /// <summary>
        /// The seconds the extractor that took the task has for it; past them the task may be handed out again.
        /// </summary>
        public int TimeOut { get; set; }
    }
}
