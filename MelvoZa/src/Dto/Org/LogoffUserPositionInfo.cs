using System;
using System.Collections.Generic;

namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// A position that a user held when the user was logged off (removed).
    /// </summary>
    public class LogoffUserPositionInfo
    {
        public string UserId { get; set; }
        public string PostionId { get; set; }
        public string Name { get; set; }
        public bool Main { get; set; }
    }
}
