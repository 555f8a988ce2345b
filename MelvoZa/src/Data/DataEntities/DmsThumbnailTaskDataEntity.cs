using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A queued thumbnail task of a file version: the converter takes the waiting ones (State 0) and, once it has
    /// stored the thumbnail among the version's converted files, keeps its key in ThumbnailPath (State 1).
    /// </summary>
    public class DmsThumbnailTaskDataEntity
    {
        [Key]
        public int TaskId { get; set; }

        public int FileId { get; set; }

        public int FileVerId { get; set; }

        public int RegionId { get; set; }

        public string FileExtName { get; set; }

        public int State { get; set; }

        public string ThumbnailPath { get; set; }
    }
}
