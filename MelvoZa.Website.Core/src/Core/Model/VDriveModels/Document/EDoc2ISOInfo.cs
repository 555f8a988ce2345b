/*
 * Carries a URL string and an IsProcess flag, with no logic.
 */
namespace MelvoZa.Website.Core.Model.VDriveModels.Document
{
    public class EDoc2ISOInfo
    {
        public string URL { get; set; }

        public bool IsProcess { get; set; }
    }
}
