/*
 * One shared entry: share id, entry type, id and name, with its DocumentInfo detail.
 */
namespace MelvoZa.Website.Core.Model.VDriveModels.Document
{
    public class EDoc2ShareDocInfo
    {
        public int ShareId { get; set; }

        public int EntryType { get; set; }

        public int EntryId { get; set; }

        public string EntryName { get; set; }

        public DocumentInfo DocumentInfo { get; set; }
    }
}
