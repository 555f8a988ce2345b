namespace MelvoZa.MetaData
{
    /// <summary>
    /// A metadata type: TypeBaseId is the type it inherits from ("0" for none), MetaRange the objects it serves;
    /// PermData and AttrPermData are the current user's permissions on it and on its attributes (1 none, 2 view, 4 edit).
    /// </summary>
    public class IEDoc2MetaType
    {
        public string TypeId { get; set; }

        public string TypeBaseId { get; set; }

        public string TypeName { get; set; }

        public string TypeCode { get; set; }

        public int MetaRange { get; set; }

        public string TypeRemark { get; set; }

        public int PermData { get; set; }

        public int AttrPermData { get; set; }
    }
}
