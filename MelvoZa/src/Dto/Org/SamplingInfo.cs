using System;

namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// The number of users who signed in during the period that begins at Time.
    /// </summary>
    public class SamplingInfo
    {
        public DateTime Time { get; set; }

        public int Count { get; set; }
    }
}
