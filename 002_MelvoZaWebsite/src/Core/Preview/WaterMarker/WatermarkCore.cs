using System;
using System.Collections.Generic;
using System.IO;
using MelvoZa.Api.Region;
using MelvoZa.Document;
using MelvoZa.Dto.Org;

namespace MelvoZa.Website.Core.Preview.WaterMarker
{
    /// <summary>
    /// Puts a folder's watermarks on a file's stream.
    /// </summary>
    public class WatermarkCore
    {
        public WatermarkCore(string token, string referer, string shareCode, string publishCode, UserInfo userInfo, UserInfo publishUser, IEDoc2File file, IEDoc2FileVer fileVer, IEDoc2FileConversion fileConversion, RegionWatermarkJson regionWatermark, List<EDoc2FolderWatermark> watermarks)
        {
            throw new NotImplementedException();
        }

        public WatermarkCore(string token, UserInfo userInfo, UserInfo watermarkUser, IEDoc2File file, IEDoc2FileVer fileVer, RegionWatermarkJson regionWatermark, List<EDoc2FolderWatermark> watermarks)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The stream with the watermarks that need no drawing; tells in waterMarkType what is left to do.
        /// </summary>
        public Stream GetWaterMarkStream(Stream stream, ref WaterMarkType waterMarkType)
        {
            throw new NotImplementedException();
        }

        public List<WaterMarkInfo> GetWaterMarkInfos()
        {
            throw new NotImplementedException();
        }

        public Stream AddWatermark(List<WaterMarkInfo> waterMarkInfos, string fontPath, string outputPath)
        {
            throw new NotImplementedException();
        }
    }
}
