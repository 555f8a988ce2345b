using System;
using MelvoZa.Document;

namespace MelvoZa.Website.Core.Preview.WaterMarker
{
    /// <summary>
    /// Fills the file's values into the /basic{...} placeholders of a watermark picture's address (FileId,
    /// FileName, FileVerCode, FileVerNumStr, FileRemark; of the version when an older one is viewed), escaped
    /// for an address.
    /// </summary>
    public static class ParamReplacer
    {
        public static string Replace(IEDoc2File file, IEDoc2FileVer fileVer, string text)
        {
            bool isFileVer = fileVer != null && file.FileLastVerId != fileVer.File_VerId;
            text = Fill(text, "FileId", file.FileId.ToString());
            text = Fill(text, "FileName", isFileVer ? fileVer.File_VerName : file.FileName);
            text = Fill(text, "FileVerCode", file.FileCurCode);
            text = Fill(text, "FileVerNumStr", isFileVer ? string.Format("V{0}.{1}", fileVer.File_VerNum, fileVer.File_SubVerNum) : "V" + file.FileLastVerNumStr);
            return Fill(text, "FileRemark", isFileVer ? fileVer.File_Remark : file.FileRemark);
        }

        private static string Fill(string text, string name, string value)
        {
            return text.Replace("/basic{" + name + "}", Uri.EscapeDataString(value ?? ""));
        }
    }
}
