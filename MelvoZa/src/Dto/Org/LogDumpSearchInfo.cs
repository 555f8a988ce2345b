using System;

namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// A search of the client log dumps: by user, client type (-1 for all) and time, one page.
    /// </summary>
    public class LogDumpSearchInfo
    {
        public string UserId { get; set; }

        public int ClientTypeId { get; set; }

        public DateTime? LastStartTime { get; set; }

        public DateTime? LastEndTime { get; set; }

        public int pageNum { get; set; }

        public int pageSize { get; set; }
    }
}
