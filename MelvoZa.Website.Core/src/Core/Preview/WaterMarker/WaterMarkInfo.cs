using MelvoZa.Website.WebControls;

namespace MelvoZa.Website.Core.Preview.WaterMarker
{
    /// <summary>
    /// One watermark to draw: a text, or a picture (a stored file's id, or an address), with the settings it is
    /// drawn with.
    /// </summary>
    public class WaterMarkInfo
    {
        public WatermarkTypeEnum WatermarkType { get; set; }

        public string Text { get; set; }

        public string Picture { get; set; }

        public string PictureUrl { get; set; }

        public WatermarkCfg Cfg { get; set; }
    }
}
