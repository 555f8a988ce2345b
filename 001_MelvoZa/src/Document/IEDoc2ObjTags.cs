using System;

namespace MelvoZa.Document
{
    /// <summary>
    /// A tag of an object (a file's tag: its content).
    /// </summary>
    public class IEDoc2ObjTags
    {
        public int TagId { get; set; }

        public string TagName { get; set; }

        public string Content { get; set; }

        public DateTime CreateTime { get; set; }

        public int Creator { get; set; }
    }
}
