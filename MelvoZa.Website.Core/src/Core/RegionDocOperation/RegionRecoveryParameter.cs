/*
 * Upload parameters extended with a region ID.
 */
namespace MelvoZa.Website.Core.RegionDocOperation {
	public class RegionRecoveryParameter: RegionUploadParameter
	{
	    public int RegionId { get; set; }
	}
}
