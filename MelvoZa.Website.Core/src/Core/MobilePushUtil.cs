/*
 * Static helpers for a push client: one posts a JSON body to a URL with an optional authtoken
 * header and returns the response text, one turns a DateTime into a Unix-epoch millisecond string,
 * and one returns the lowercase hex SHA-256 of a UTF-8 string. The three methods share no state
 * and can be called in any order.
 */
using MelvoZa.Package.Log;
using System;
using System.Linq;
using System.Net;
using System.Text;

namespace MelvoZa.Website.Core
{
    public class MobilePushUtil
    {
        /// <summary>
        /// 推送
        /// </summary>
        /// <param name="POSTURL"></param>
        /// <param name="PostData"></param>
        public static string RequestData(string POSTURL, string PostData,string authToken)
        {
             
            try
            {
             
                // Any failure is caught below, logged and turned into an empty string, so callers
                // cannot tell an error from an empty response body. This includes the WebException
                // that GetResponse raises for a non-success HTTP status.
                System.Net.WebRequest newRequest = System.Net.WebRequest.Create(POSTURL);
                newRequest.Method = "POST";
                byte[] byteArray = Encoding.UTF8.GetBytes(PostData);

                newRequest.ContentType = "application/json";

                // ContentLength must be the UTF-8 byte count rather than the character count; for
                // example "é" is one char but two bytes.
                newRequest.ContentLength = byteArray.Length;
                if (!string.IsNullOrEmpty(authToken))
                {
                    // The single-string Add overload parses "name:value", so this sends a header
                    // named authtoken carrying the token.
                    newRequest.Headers.Add(string.Format("authtoken:{0}", authToken));
                }
                System.IO.Stream dataStream = newRequest.GetRequestStream();

                dataStream.Write(byteArray, 0, byteArray.Length);

                dataStream .Close ();


                using (System.Net.HttpWebResponse response = (System.Net.HttpWebResponse)newRequest.GetResponse())
                {


                // The response body is always decoded as UTF-8, whatever charset the server
                // declares.
                System.Text.Encoding encode = System.Text.Encoding.GetEncoding("UTF-8");
                using (System.IO.StreamReader reader = new System.IO.StreamReader(response.GetResponseStream(), encode))
                {
                    return reader.ReadToEnd();
                }
                }
              
            }
            catch (Exception ex)
            {
                LogManager.Error("RequestData Error:", ex.Message + ex.Source);  
            }
            return "";
        }

        /// <summary>
        /// 转换为微信推送中的时间戳
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public static string ConvertDateTimeInt(DateTime time)
        {
            DateTime utcTime = time;
             
                // ToUniversalTime treats a DateTime of Unspecified kind as local time and leaves a
                // Utc one unchanged, so the caller's Kind affects the result.
                utcTime = utcTime.ToUniversalTime();
            
            // Ticks are 100 ns units; 621355968000000000 is the tick count at the Unix epoch, and
            // dividing by 10000 gives milliseconds. For example, one second after the epoch is
            // 10000000 ticks past it, and 10000000 / 10000 gives "1000".
            long ticks = (utcTime.Ticks - 621355968000000000) / 10000;
            return ticks.ToString();
        }

        /// <summary>
        /// 进行SHA256加密
        /// </summary>
        /// <param name="strData">待加密字符串</param>
        /// <returns></returns>
        public static string GetSHA256HashFromString(string strData)
        {
            // GetBytes runs outside the try, so a null input throws ArgumentNullException without
            // the wrapping below.
            byte[] StrRes = Encoding.UTF8.GetBytes(strData);
            try
            {
                System.Security.Cryptography.SHA256CryptoServiceProvider iSHA = new System.Security.Cryptography.SHA256CryptoServiceProvider();
                byte[] HashRes = iSHA.ComputeHash(StrRes);

                StringBuilder strSHA256 = new StringBuilder();
                for (int i = 0; i < HashRes.Length; i++)
                {
                    // "x2" writes two lowercase hex digits per byte, so the 32-byte hash becomes a
                    // 64-character string.
                    strSHA256.Append(HashRes[i].ToString("x2"));
                }
                return strSHA256.ToString();
            }
            catch (Exception ex)
            {
                throw new Exception("GetSHA256HashFromString() fail,error:" + ex.Message);
            }
        }
    }
}
