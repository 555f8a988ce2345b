using System;

namespace MelvoZa.Document
{
    /// <summary>
    /// A search of the files a user made: by name and time, one page in an order.
    /// </summary>
    public class FileSearchInfo
    {
        public string UserId { get; set; }

        public string FileName { get; set; }

        public DateTime? LastStartTime { get; set; }

        public DateTime? LastEndTime { get; set; }

        public int pageNum { get; set; }

        public int pageSize { get; set; }

        public bool sortDesc { get; set; }

        public string sortType { get; set; }
    }
}
