using System;

namespace MelvoZa.Document
{
    /// <summary>
    /// A tag set on a document.
    /// </summary>
    public class IEDoc2ObjTags
    {
        public string TagId { get; set; }

        public string TagName { get; set; }

        public string Content { get; set; }

        public DateTime CreateTime { get; set; }

        public int Creator { get; set; }
    }
}
