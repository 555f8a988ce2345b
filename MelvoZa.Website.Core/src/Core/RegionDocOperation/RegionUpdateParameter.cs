/*
 * Upload parameters extended with a file ID.
 */
namespace MelvoZa.Website.Core.RegionDocOperation
{
	class RegionUpdateParameter: RegionUploadParameter
	{
		public int FileId { get; set; }
	}
}
