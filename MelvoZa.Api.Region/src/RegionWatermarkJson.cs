using System.Collections.Generic;
using MelvoZa.Document;
using MelvoZa.Dto.Org;

namespace MelvoZa.Api.Region
{
    /// <summary>
    /// The watermark data a region needs for a file: the file, the user and the watermarks of the file's folder.
    /// </summary>
    public class RegionWatermarkJson
    {
        public IEDoc2File GetDoc2File { get; set; }

        public UserInfo GetEDoc2UserInfoByToken { get; set; }

        public List<EDoc2FolderWatermark> Watermarks { get; set; }
    }
}
