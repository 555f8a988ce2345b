namespace MelvoZa.Document
{
    /// <summary>
    /// A folder as the folder tree lists it.
    /// </summary>
    public class EDoc2FolderInfoLeft
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string Path { get; set; }

        public int Permission { get; set; }

        public int FolderType { get; set; }
    }
}
