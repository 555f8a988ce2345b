namespace MelvoZa.ESProvider.Dto
{
    /// <summary>
    /// A chapter of a file version for the InWriter clients: the page (Sort) of the version it is.
    /// </summary>
    public class IwFileChapterDto
    {
        public string ChapterId { get; set; }

        public string FileVerId { get; set; }

        public float Sort { get; set; }
    }
}
