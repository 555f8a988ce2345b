/*
 * Static helpers for the web API: lenient integer parsing, random ids and codes, a configuration
 * lookup, Unix timestamps, SHA1 and MD5 hex digests, a sorted key=value signature, and error
 * logging. GetSignature puts its four values in a table. CreateSha1 sorts the keys and joins them
 * as a query-style string, and GetSha1 hashes that string. GetNoncestr reuses GetMD5. No method
 * keeps state between calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Runtime.Serialization.Json;
using MelvoZa.Common;
using Code_Expand;

namespace MelvoZa.WebApiServer
{
    public class CommonPage
    {
        /// <summary>
        /// Object转int
        /// </summary>
        public static int ConvertObjectToInte32(object obj, int defualtValue)
        {
            // Null, empty and whitespace-only values all return the default before any parsing is
            // tried.
            if (obj == null || string.IsNullOrEmpty(obj.ToString().Trim()))
            {
                return defualtValue;
            }
            string _str = obj.ToString();
            var returnVal = int.MinValue;
            // TryParse accepts surrounding whitespace, so " 42 " gives 42. Inputs such as "4.2",
            // "abc" or "3000000000" (past Int32 range) give the default.
            if (!int.TryParse(_str, out returnVal))
            {
                return defualtValue;
            }
            return returnVal;

        }

        /// <summary>
        /// 获取ID
        /// </summary>
        /// <returns></returns>
        public static string GetGUID32()
        {
            return Guid.NewGuid().ToString().Replace("-", "");
        }

        public static string GetRequestValue(string strParamName)
        {

            return GetRequestValue(strParamName, string.Empty);
        }

        public static string GetRequestValue(string strParamName, string strDefaultValue)
        {
            return strDefaultValue;
        }

        /// <summary>
        /// 生成指定长度的随机验证码。验证码由数字、字母组成，采用平均分布产生其中的组成元素。
        /// </summary>
        /// <param name="codeLen">验证码长度。</param>
        /// <returns>返回：验证码字符串</returns>
        public static string CreateRandCode(int codeLen)
        {
            // The list holds 42 single-character symbols: the digits 2 to 7 plus a subset of
            // lower- and upper-case letters. They are split on commas below.
            string code = "2,3,4,5,6,7,a,c,d,e,f,h,i,j,k,m,n,p,r,s,t,A,C,D,E,F,G,H,J,K,M,N,P,Q,R,S,U,V,W,X,Y,Z";
            // Zero means the default length of 16. A negative length skips the loop and returns an
            // empty string.
            if (codeLen == 0)
            {
                codeLen = 16;
            }
            string[] arr = code.Split(',');
            string cvalue = "";
            int randValue = -1;
            for (int i = 0; i < codeLen; i++)
            {
                // The upper bound is exclusive, so each index of the 42-entry array is equally
                // likely.
                randValue = RandomNumberGenerator.GetInt32(0, arr.Length);
                cvalue += arr[randValue];
            }
            return cvalue;
        }

        public static string GetCurrentUserToken()
        {
            return HttpContext.Current.Request.Cookies["token"];
        }

        #region 创建随机串

        public static string GetNoncestr()
        {
            // Draws an integer from 0 to 999 and hashes its decimal text, giving a 32-character
            // upper-case hex string.
            int random = RandomNumberGenerator.GetInt32(1000);
            return GetMD5(random.ToString(), "GBK");
        }
        #endregion 创建随机串

        #region 获取EDoc2服务根目录路径
        /// <summary>
        /// 获取EDoc2服务根目录路径
        /// </summary>
        /// <returns></returns>
        public static string GetEDoc2Path()
        {
            // Returns null when the setting is absent.
            string retval = ConfigurationManager.AppSettings["EDoc2Path"];
            if (!string.IsNullOrEmpty(retval))
            {
                //移除地址结尾的"/"字符
                if (retval.LastIndexOf('/') == (retval.Length - 1))
                {
                    // Only one trailing slash is removed: "a/b/" becomes "a/b", but "a/b//"
                    // becomes "a/b/".
                    retval = retval.Remove(retval.Length - 1);
                }
            }
            return retval;
        }
        #endregion

        #region 获取时间
        /// <summary>
        /// 获取时间
        /// </summary>
        /// <returns></returns>
        public static string GetTimestamp()
        {
            // Returns whole seconds since the Unix epoch in UTC. Convert.ToInt64 rounds the
            // fractional seconds to the nearest integer rather than truncating them.
            return Convert.ToInt64((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds).ToString();
        }
        #endregion

        #region sha1签名
        /// <summary>
        /// 创建签名SHA1
        /// </summary>
        /// <param name="Parameters"></param>
        /// <returns></returns>
        private static string CreateSha1(Hashtable Parameters)
        {
            StringBuilder sb = new StringBuilder();
            // The keys are copied and sorted with the default comparer, so the joined string does
            // not depend on Hashtable enumeration order.
            ArrayList akeys = new ArrayList(Parameters.Keys);
            akeys.Sort();
            foreach (string k in akeys)
            {
                string v = (string)Parameters[k];
                // The first pair gets no leading "&", so the result reads like "a=1&b=2".
                if (sb.Length == 0)
                {
                    sb.Append(k + "=" + v);
                }
                else
                {
                    sb.Append("&" + k + "=" + v);
                }
            }
            //Sha1签名
            return GetSha1(sb.ToString()).ToString().ToLower();
        }

        /// <summary>
        /// 签名
        /// </summary>
        /// <param name="ticket"></param>
        /// <param name="noncestr"></param>
        /// <param name="timestamp"></param>
        /// <param name="url"></param>
        /// <returns></returns>
        public static string GetSignature(string ticket, string noncestr, string timestamp, string url)
        {
            // With these four keys the sorted string is
            // "jsapi_ticket=...&noncestr=...&timestamp=...&url=...". The result is its SHA1 as 40
            // lower-case hex characters.
            Hashtable ht = new Hashtable();
            ht.Add("jsapi_ticket", ticket);
            ht.Add("noncestr", noncestr);
            ht.Add("timestamp", timestamp);
            ht.Add("url", url);
            return CreateSha1(ht);
        }

        /// <summary>
        /// Sha1加密
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string GetSha1(string str)
        {
            //建立SHA1对象
            using (SHA1 sha = new SHA1CryptoServiceProvider())
            {

                // ASCIIEncoding replaces each non-ASCII character with '?', so such characters are
                // hashed as that substitute.
                ASCIIEncoding enc = new ASCIIEncoding();
                //将字符编码为一个字节序列
                byte[] dataToHash = enc.GetBytes(str);
                //将指定的字节数组作为字节数组返回
                byte[] dataHashed = sha.ComputeHash(dataToHash);

                //转为字符串并Replace("-", "")之后  转为字符串
                string hash = BitConverter.ToString(dataHashed).Replace("-", "");  //BitConverter是转为Hex编码的方法

                //返回加密的字符串
                return hash;
            }
        }
        #endregion

        /// <summary>
        /// 生成MD5字符串
        /// </summary>
        /// <param name="encypStr">要处理的字符串</param>
        /// <param name="charset">字符集编码</param>
        /// <returns></returns>
        public static string GetMD5(string encypStr, string charset)
        {
            string retStr;
            using (var m5 = new MD5CryptoServiceProvider())
            {
                //创建md5对象
                byte[] inputBye;

                try
                {
                    // An unknown charset name makes GetEncoding throw, and the bytes are then
                    // taken with GB2312 instead.
                    inputBye = Encoding.GetEncoding(charset).GetBytes(encypStr);
                }
                catch (Exception)
                {
                    inputBye = Encoding.GetEncoding("GB2312").GetBytes(encypStr);
                }

                byte[] outputBye = m5.ComputeHash(inputBye);
                retStr = BitConverter.ToString(outputBye);
            }
            // Strips the dashes BitConverter puts between bytes, leaving 32 upper-case hex
            // characters.
            retStr = retStr.Replace("-", "").ToUpper();
            return retStr;
        }

        #region 写Log日志
        /// <summary>
        /// 写log日志
        /// </summary>
        /// <param name="strContent"></param>
        public static void WriteLog(string strContent)
        {
            // Null or empty content is dropped and nothing is logged.
            if (!string.IsNullOrEmpty(strContent))
                MelvoZa.Package.Log.LogManager.Error(strContent, "");
        }

        /// <summary>
        /// 写log日志
        /// </summary>
        /// <param name="strContent">解释</param>
        /// <param name="ex">异常信息</param>
        public static void WriteLog(string strContent, Exception ex)
        {
            // Without an exception, this falls back to the single-argument overload.
            if (ex == null)
            {
                WriteLog(strContent);
                return;
            }
            // Only the stack trace is passed as detail, not the exception message. Empty content
            // again means nothing is logged.
            if (!string.IsNullOrEmpty(strContent))
               MelvoZa.Package.Log.LogManager.Error(strContent, ex != null ? ex.StackTrace : null);
        }
        #endregion
    }
}
