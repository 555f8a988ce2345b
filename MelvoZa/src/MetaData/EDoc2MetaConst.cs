namespace MelvoZa.MetaData
{
    /// <summary>
    /// Fixed values of the metadata.
    /// </summary>
    public static class EDoc2MetaConst
    {
        /// <summary>
        /// The id of the public top folder, the first part of the path of every folder under it.
        /// </summary>
        public const int DefaultRootId = 1;

        /// <summary>
        /// The ObjData flag of a metadata type that the system maintains (the document head).
        /// </summary>
        public const int ObjDataIsSystem = 8;
    }

    /// <summary>
    /// The object types of the standard modules.
    /// </summary>
    public static class EDoc2StandardModuleConst
    {
        public const int Folder = 4;
    }
}
