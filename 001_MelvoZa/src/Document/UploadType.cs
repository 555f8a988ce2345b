namespace MelvoZa.Document
{
    /// <summary>
    /// The upload type a folder prescribes; None when it has none.
    /// </summary>
    public class UploadType
    {
        public const int None = 0;

        public int Id { get; set; }
    }
}
