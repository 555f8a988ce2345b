/*
 * One push request: message settings, transmission payload and push_info alert, addressed by cid
 * and tagged with requestid.
 */
namespace MelvoZa.Website.Model.MobileModels.GeTuiPush
{
    public class PushSingleModel
    {
        public MessageModel message { get; set; }
        public TransmissionModel transmission { get; set; }
        public Push_InfoModel push_info { get; set; }
        public string cid { get; set; }
        public string requestid { get;set; }
    }
    /// <summary>
    /// Wraps the alert under an aps property; Push_InfoAlertModel carries its title and body.
    /// </summary>
    public class Push_InfoModel
    {
         public Push_InfoAlertModel aps { get; set; }
    }
    public class Push_InfoAlertModel
    {
        public string title { get; set; }
        public string body { get; set; }
    }
}
