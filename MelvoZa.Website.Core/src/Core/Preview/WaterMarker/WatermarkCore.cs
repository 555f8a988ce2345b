using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using MelvoZa.Api.Region;
using MelvoZa.Document;
using MelvoZa.Dto.Org;
using MelvoZa.Website.WebControls;

namespace MelvoZa.Website.Core.Preview.WaterMarker
{
    /// <summary>
    /// Puts a folder's watermarks on a file's stream: the watermarks whose file types hold the file's extension and
    /// whose action holds what is done with the file (shown in a preview, or downloaded).
    /// </summary>
    public class WatermarkCore
    {
        private static readonly string[] OfficeExtensions = { ".doc", ".docx", ".xls", ".xlsx", ".ppt", ".pptx", ".wps", ".et", ".dps", ".rtf" };

        private readonly IEDoc2File file;
        private readonly List<EDoc2FolderWatermark> watermarks;
        private readonly int action;
        private List<EDoc2FolderWatermark> fileWatermarks = new List<EDoc2FolderWatermark>();
        private Stream source;

        /// <summary>
        /// The watermarks of a previewed file.
        /// </summary>
        public WatermarkCore(string token, string referer, string shareCode, string publishCode, UserInfo userInfo, UserInfo publishUser, IEDoc2File file, IEDoc2FileVer fileVer, IEDoc2FileConversion fileConversion, RegionWatermarkJson regionWatermark, List<EDoc2FolderWatermark> watermarks)
            : this(file, watermarks, (int)WatermarkObjectTypes.File)
        {
        }

        /// <summary>
        /// The watermarks of a downloaded file.
        /// </summary>
        public WatermarkCore(string token, UserInfo userInfo, UserInfo watermarkUser, IEDoc2File file, IEDoc2FileVer fileVer, RegionWatermarkJson regionWatermark, List<EDoc2FolderWatermark> watermarks)
            : this(file, watermarks, (int)WatermarkObjectTypes.Download)
        {
        }

        private WatermarkCore(IEDoc2File file, List<EDoc2FolderWatermark> watermarks, int action)
        {
            this.file = file;
            this.watermarks = watermarks ?? new List<EDoc2FolderWatermark>();
            this.action = action;
        }

        private string FileSuffix
        {
            get { return (string.IsNullOrEmpty(file.FileExtName) ? file.FileLastVerExtName ?? "" : file.FileExtName).ToLower(); }
        }

        /// <summary>
        /// The watermarks of the list that mark a file of the extension for the action; tells whether one of them is
        /// inherited, whether the file is an office document, and a key that changes with the watermarks' settings.
        /// </summary>
        public bool GetEdoc2FolderWatermarks(List<EDoc2FolderWatermark> list, string fileSuffix, int watermarkAction, out List<EDoc2FolderWatermark> watermarkList, out bool inherit, out bool isOffice, out string cachekey)
        {
            watermarkList = list.Where(w => !string.IsNullOrEmpty(fileSuffix) && (w.WatermarkFiletype ?? "").IndexOf(fileSuffix, StringComparison.OrdinalIgnoreCase) > -1
                && (w.WatermarkAction & watermarkAction) > 0).ToList();
            inherit = watermarkList.Any(w => w.Inherit);
            isOffice = OfficeExtensions.Contains(fileSuffix);
            cachekey = string.Concat(watermarkList.Select(w => w.WatermarkId + w.WatermarkCfg));
            return watermarkList.Count > 0;
        }

        /// <summary>
        /// The stream with the watermarks that need no drawing; tells in waterMarkType what is left to do: Normal when
        /// watermarks are to be drawn on it, None when none marks the file.
        /// </summary>
        public Stream GetWaterMarkStream(Stream stream, ref WaterMarkType waterMarkType)
        {
            waterMarkType = HasWatermarks(stream, action) ? WaterMarkType.Normal : WaterMarkType.None;
            return stream;
        }

        /// <summary>
        /// As above for the watermark data of a page: WatermarkJson when watermarks of the action are to be drawn.
        /// </summary>
        public Stream GetWaterMarkStream(Stream stream, out WaterMarkType waterMarkType, int watermarkAction)
        {
            waterMarkType = HasWatermarks(stream, watermarkAction) ? WaterMarkType.WatermarkJson : WaterMarkType.None;
            return stream;
        }

        private bool HasWatermarks(Stream stream, int watermarkAction)
        {
            source = stream;
            return GetEdoc2FolderWatermarks(watermarks, FileSuffix, watermarkAction, out fileWatermarks, out _, out _, out _);
        }

        /// <summary>
        /// The watermarks to draw, read from their settings (text watermarks have type 0); one without settings draws nothing.
        /// </summary>
        public List<WaterMarkInfo> GetWaterMarkInfos()
        {
            return fileWatermarks.Where(w => !string.IsNullOrWhiteSpace(w.WatermarkCfg)).Select(w =>
            {
                var cfg = ReadCfg(w.WatermarkCfg);
                return new WaterMarkInfo
                {
                    WatermarkType = w.WatermarkType == 0 ? WatermarkTypeEnum.Text : WatermarkTypeEnum.Picture,
                    Text = cfg.text ?? "",
                    Picture = cfg.picture,
                    PictureUrl = cfg.pictureUrl,
                    Cfg = cfg
                };
            }).ToList();
        }

        /// <summary>
        /// Draws the watermarks on the stream given before; fileSuffix names its kind (empty: told from the content).
        /// </summary>
        public Stream AddWatermark(List<WaterMarkInfo> waterMarkInfos, string fileSuffix, string outputPath)
        {
            source.Position = 0;
            return new WatermarkStart(new WatermarkConfig { Source = source, FileSuffix = fileSuffix, WaterMarkInfos = waterMarkInfos }).AddWatermark();
        }

        /// <summary>
        /// The settings of a watermark, kept as XML with one element for each setting.
        /// </summary>
        private static WatermarkCfg ReadCfg(string xml)
        {
            var cfg = new WatermarkCfg();
            var doc = new XmlDocument { XmlResolver = null };
            doc.LoadXml(xml);
            foreach (var property in typeof(WatermarkCfg).GetProperties())
            {
                property.SetValue(cfg, doc.DocumentElement.SelectSingleNode(property.Name)?.InnerText);
            }
            return cfg;
        }
    }
}
