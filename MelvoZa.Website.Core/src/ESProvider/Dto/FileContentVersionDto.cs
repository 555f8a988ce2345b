using System;

namespace MelvoZa.ESProvider.Dto
{
    /// <summary>
    /// The text of a file version, kept in the search index so that versions are compared without reading them again.
    /// </summary>
    public class FileContentVersionDto
    {
        public string Id { get; set; }

        public string FileContent { get; set; }

        public DateTime WriteTime { get; set; }

        public int OldFileVersionId { get; set; }
    }
}
