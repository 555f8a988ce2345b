/*
 * Pairs a lock value with its creation time; Expired becomes true 30 minutes after DateCreated,
 * measured against the current UTC time.
 */
using System;

namespace MelvoZa.Website.Core.OnlineEditing
{
    public class LockInfo
    {
        public string LockValue { get; set; }
        public DateTime DateCreated { get; set; }

        public bool Expired => DateCreated.AddMinutes(30) < DateTime.UtcNow;
    }
}
