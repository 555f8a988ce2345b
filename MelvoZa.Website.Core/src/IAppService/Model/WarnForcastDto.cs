using System;

namespace MelvoZa.IAppService.Model
{
    /// <summary>
    /// A warning forecast as the admin pages send and show it.
    /// </summary>
    public class WarnForcastDto
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Content { get; set; }

        public bool Enable { get; set; }

        public DateTime CreateTime { get; set; }
    }

    public class WarnDisableDto
    {
        public string Id { get; set; }

        public bool Enable { get; set; }
    }

    /// <summary>
    /// The outcome of a change: result 0 when done, else 1 with the message.
    /// </summary>
    public class LogicResultDto
    {
        public int result { get; set; }

        public string message { get; set; }
    }
}
