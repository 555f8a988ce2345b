using System.IO;
using QRCoder;

namespace MelvoZa.Website.WebControls
{
    /// <summary>
    /// QR codes of links to folders and files, as PNG images.
    /// </summary>
    public static class QRCodeUntity
    {
        /// <summary>
        /// Writes the QR code of the text to the image file at path (its folder is made when missing).
        /// </summary>
        public static void CreateCode_Simple(string text, string path)
        {
            path = path.Replace('\\', Path.DirectorySeparatorChar);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var generator = new QRCodeGenerator())
            using (QRCodeData data = generator.CreateQrCode(text, QRCodeGenerator.ECCLevel.Q))
            {
                File.WriteAllBytes(path, new PngByteQRCode(data).GetGraphic(10));
            }
        }
    }
}
