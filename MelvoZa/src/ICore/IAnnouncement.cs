using System;

namespace MelvoZa.ICore
{
    /// <summary>
    /// An announcement to all users.
    /// </summary>
    public interface IAnnouncement
    {
        int AncId { get; set; }

        string AncTitle { get; set; }

        string AncContent { get; set; }

        DateTime AncCreateTime { get; set; }
    }
}
