/*
 * Adds an internal RecoveryFileUpdate value to the DocResult bundle.
 */
using MelvoZa.Document;
using MelvoZa.FDFS;
using MelvoZa.File;
using MelvoZa.Region;

namespace MelvoZa.Website.Core.RegionDocOperation
{
    public class RecoveryResult:DocResult
    {
        internal RecoveryFileUpdate RecoveryFileUpdateOpt { get; set; }     
    }
}
