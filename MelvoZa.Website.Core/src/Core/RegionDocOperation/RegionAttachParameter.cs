/*
 * Upload parameters extended with a master file ID and attach type.
 */
namespace MelvoZa.Website.Core.RegionDocOperation
{
    internal class RegionAttachParameter : RegionUploadParameter
    {
        public int MasterFileId { get; set; }
        public int AttachType { get; set; }
    }
}
