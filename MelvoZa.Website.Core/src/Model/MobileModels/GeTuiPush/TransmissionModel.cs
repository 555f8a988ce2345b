/*
 * Holds a boolean transmission_type flag and a transmission_content string.
 */
namespace MelvoZa.Website.Model.MobileModels.GeTuiPush
{
    public class TransmissionModel
    {
        public bool transmission_type { get; set; }
        public string transmission_content { get; set; }
    }
}
