/*
 * Extends the base folder watermark with a settings object, and each of its watermark options is
 * held as a string with no parsing or checking here.
 */
using System;
using System.Web;

namespace MelvoZa.Website.WebControls
{
    [Serializable]
    public class FolderWatermark : MelvoZa.Document.EDoc2FolderWatermark
    {
        /// <summary>
        /// Stays null until a caller assigns it, because nothing in this class creates it.
        /// </summary>
        public WatermarkCfg WatermarkCfg { get; set; }
    }
    public class WatermarkCfg
    {
        public string text { get; set; }
        public string size { get; set; }
        public string color { get; set; }
        public string position { get; set; }
        public string rotate { get; set; }
        public string translateX { get; set; }
        public string translateY { get; set; }
        public string layer { get; set; }
        public string clarity { get; set; }
        public string picture { get; set; }
        public string picturename { get; set; }
        public string tiled { get; set; }

        /// <summary>
        /// This is a separate value from picture and picturename, and nothing here fills it from
        /// them.
        /// </summary>
        public string pictureUrl { get; set; }
    }
}
