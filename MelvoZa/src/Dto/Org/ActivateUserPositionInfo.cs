using System.Collections.Generic;

namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// Closed accounts to open again, and the positions they are given.
    /// </summary>
    public class ActivateUserPositionInfo
    {
        public string[] UserIds { get; set; }

        public List<ActivatePositionInfo> ActivatePositions { get; set; }
    }

    public class ActivatePositionInfo
    {
        public string PositionId { get; set; }

        /// <summary>
        /// The position becomes the user's main position.
        /// </summary>
        public bool Main { get; set; }
    }
}
