namespace MelvoZa.MetaData
{
    /// <summary>
    /// The value of one attribute on an object.
    /// </summary>
    public class IEDoc2MetaValue
    {
        public int ObjId { get; set; }

        public int ObjType { get; set; }

        public int AttrId { get; set; }

        public string AttrPath { get; set; }

        public string AttrValue { get; set; }
    }
}
