using System;
using MelvoZa.Document;

namespace MelvoZa.Website.Core.Preview.WaterMarker
{
    /// <summary>
    /// Fills the file's values into the placeholders of a watermark text or address.
    /// </summary>
    public static class ParamReplacer
    {
        public static string Replace(IEDoc2File file, IEDoc2FileVer fileVer, string text)
        {
            throw new NotImplementedException();
        }
    }
}
