/*
 * Guesses the text encoding of a file or stream from its bytes. Every overload ends in
 * NewGetEncoding. It reads the whole stream from position 0 and picks UTF-8 when the bytes form
 * valid UTF-8 sequences or begin with a UTF-8 byte-order mark. It then checks for the UTF-16
 * big-endian and little-endian marks and otherwise picks GB2312.
 */
using System;
using System.IO;
using System.Text;

namespace MelvoZa.Website.Core.Preview
{
    /// <summary>
    /// 文本文件编码转换类
    /// </summary>
    public class TxtFileEncoding
    {
        public TxtFileEncoding()
        {
        }

        /// <summary>
        /// Registers CodePagesEncodingProvider so that Encoding.GetEncoding("gb2312") can be
        /// resolved. The static constructor runs once, before the first static member is used.
        /// </summary>
        static TxtFileEncoding()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        /// <summary>
        /// 判断指定文件编码
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static Encoding GetEncoding(string fileName)
        {
            return GetEncoding(fileName, Encoding.Default);
        }

        public static Encoding GetEncoding(Stream stream)
        {
            return GetEncoding(stream, Encoding.Default);
        }

        /// <summary>
        /// 判断指定文件编码
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="defaultEncoding">默认编码方式</param>
        /// <returns></returns>
        public static Encoding GetEncoding(string fileName, Encoding defaultEncoding/*默认编码*/)
        {
            // FileMode.Open requires the file to exist. The stream overload leaves the stream
            // open, so it is closed here after detection.
            FileStream fs = new FileStream(fileName, FileMode.Open);
            Encoding r = GetEncoding(fs, defaultEncoding);
            fs.Close();
            return r;
        }

        /// <summary>
        /// 通过给定的文件流，判断文件的编码类型
        /// </summary>
        /// <param name="stream">文件流</param>
        /// <returns>文件的编码类型</returns>
        public static Encoding GetEncoding(Stream stream, Encoding defaultEncoding)
        {
            // Passes needClosed as false so the caller's stream stays open and can be read again
            // after detection, as TextFilter does.
            return NewGetEncoding(stream, defaultEncoding, false);
        }

        /// <summary>
        /// 判断文件是什么编码
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="defaultEncoding"></param>
        /// <param name="needClosed"></param>
        /// <returns></returns>
        public static Encoding NewGetEncoding(Stream stream, Encoding defaultEncoding, bool needClosed = true)
        {
            Encoding result = defaultEncoding;
            // Detection always starts from the beginning of the stream, whatever position the
            // caller left it at.
            stream.Position = 0;
            BinaryReader br = new BinaryReader(stream, Encoding.Default);

            // The length is converted into an int through its string form. If the length exceeds
            // int.MaxValue the parse fails, sLen stays 0 and no bytes are read.
            int.TryParse(stream.Length.ToString(), out int sLen);
            byte[] bt = br.ReadBytes(sLen);
            // The UTF-8 test comes first. An empty byte array passes it, so an empty stream is
            // reported as UTF-8. Pure ASCII also passes, so ASCII text is reported as UTF-8 rather
            // than GB2312.
            if (IsUTF8Bytes(bt) || (bt[0] == 0xEF && bt[1] == 0xBB && bt[2] == 0xBF))
            {
                result = Encoding.UTF8;
            }
            else if (bt[0] == 0xFE && bt[1] == 0xFF)
            {
                // FE FF at the start is the UTF-16 big-endian byte-order mark.
                result = Encoding.BigEndianUnicode;
            }
            else if (bt[0] == 0xFF && bt[1] == 0xFE)
            {
                // FF FE is the UTF-16 little-endian mark. Such data reaches this test because the
                // FF lead byte counts eight leading ones and fails the UTF-8 check.
                result = Encoding.Unicode;
            }
            else
            {
                result = Encoding.GetEncoding("gb2312");
            }
            // The reader wraps the stream, so closing it also closes the stream. The public stream
            // overload passes false to keep the stream open.
            if (needClosed)
            {
                br.Close();
            }

            return result;
        }

        /// <summary>
        /// Walks the bytes as a UTF-8 state machine, where charByteCounter minus one is the number
        /// of continuation bytes still expected. Example: for lead byte E4 (1110 0100) the shift
        /// loop counts three leading ones, giving 3. The next two bytes must each match 10xxxxxx,
        /// and each one lowers the counter until it is back at 1.
        /// </summary>
        private static bool IsUTF8Bytes(byte[] data)
        {
            int charByteCounter = 1; //计算当前正分析的字符应还有的字节数
            {
                byte curByte;
                int i = 0;
                for (; i < data.Length; i++)
                {
                    curByte = data[i];
                    if (charByteCounter == 1)
                    {
                        // Bytes below 0x80 are single-byte ASCII and leave the counter at 1.
                        if (curByte >= 0x80)
                        {
                            //判断当前
                            while (((curByte = (byte)(curByte << 1)) & 0x80) != 0)
                            {
                                charByteCounter++;
                            }
                            //标记位首位若为非0 则至少以2个1开始 如:110XXXXX...........1111110X　
                            if (charByteCounter == 1 || charByteCounter > 6)
                            {
                                // A lone continuation byte such as 0x80 leaves the count at 1 and
                                // is rejected here. The byte FF counts to 8 and is rejected as
                                // well.
                                return false;
                            }
                        }
                    }
                    else
                    {
                        //若是UTF-8 此时第一位必须为1
                        if ((curByte & 0xC0) != 0x80)
                        {
                            // Masking with 0xC0 keeps the top two bits, which must be 10 for a
                            // continuation byte. Example: 0xB8 & 0xC0 = 0x80 passes, while 0x41
                            // gives 0x40 and fails.
                            return false;
                        }
                        // Each accepted continuation byte uses up one of the bytes still owed by
                        // the current character.
                        charByteCounter--;
                    }
                }
            }
            // If the data ends in the middle of a multibyte sequence, this returns false.
            // One such case is a file cut off after E4 B8.
            if (charByteCounter > 1)
            {
                return false;
            }
            return true;
        }
    }
}
