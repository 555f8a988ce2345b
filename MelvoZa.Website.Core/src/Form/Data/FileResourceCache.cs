using System;

namespace MelvoZa.Form.Data
{
    /// <summary>
    /// What the cache knows of a form template's resource file: when it last changed.
    /// </summary>
    public class FileResourceCache
    {
        public DateTime ModifyTime { get; set; }
    }
}
