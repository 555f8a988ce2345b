namespace MelvoZa.Document
{
    /// <summary>
    /// The upload type a folder prescribes (None when it has none), its name and the address of its upload page.
    /// </summary>
    public class UploadType
    {
        public const int None = 0;

        public int Id { get; set; }

        public string Name { get; set; }

        public string Url { get; set; }
    }
}
