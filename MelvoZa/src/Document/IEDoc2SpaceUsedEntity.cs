namespace MelvoZa.Document
{
    /// <summary>
    /// The space used (size of the files made by then) at the end of a period, named by its formatted date.
    /// </summary>
    public class IEDoc2SpaceUsedEntity
    {
        public string FileDate { get; set; }

        public decimal TotalSize { get; set; }
    }
}
