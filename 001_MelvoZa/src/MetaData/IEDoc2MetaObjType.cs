namespace MelvoZa.MetaData
{
    /// <summary>
    /// A metadata type bound to a folder or file; ObjData holds its flags (8: the folder's metadata strategy).
    /// </summary>
    public class IEDoc2MetaObjType
    {
        public int TypeId { get; set; }

        public int ObjData { get; set; }
    }
}
