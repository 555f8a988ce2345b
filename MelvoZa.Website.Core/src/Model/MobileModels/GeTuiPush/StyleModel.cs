/*
 * Display style fields for a notification: a type number, text, title, logo, and ring, vibrate and
 * clearable flags.
 */
namespace MelvoZa.Website.Model.MobileModels.GeTuiPush
{
    public class StyleModel
    {
        public int type { get; set; }
        public string text { get; set; }
        public string title { get; set; }
        public string logo { get; set; }
        public bool is_ring { get; set; }
        public bool is_vibrate { get; set; }
        public bool is_clearable { get; set; }
    }
}
