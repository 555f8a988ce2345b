/*
 * Handles sensitive-word keyword management requests by listing, adding, editing and deleting
 * entries through WebsiteUtility.Instance.SensitiveWordFilterManagement. Each public method reads
 * form fields from Context.Request, fills the caller's result dictionary and reports success as
 * "result" 0 and failure as 1. Failures also carry either a "code" and "message" from a duplicate
 * check or an "error" holding the caught exception. Add and edit both run two duplicate checks
 * before saving: first among the comma-separated words of the input, then against keywords already
 * stored.
 */
using MelvoZa.Common;
using MelvoZa.Document;
using MelvoZa.Utils;
using MelvoZa.WebCommon;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;


namespace MelvoZa.Website.WebControls
{
    /// <summary>
    /// 敏感词过滤管理
    /// </summary>
    public class SensitiveWordFilterManager : RichClientControl
    {
        public void GetKeywordList(Dictionary<string, object> result)
        {
            try
            {
                // Serializing with camel-case names and then deserializing without a target type
                // puts a JSON token tree with camelCase property names into the result, not the
                // original objects.
                var list = JsonConvert.SerializeObject(WebsiteUtility.Instance.SensitiveWordFilterManagement.GetKeywordList(), 
                    new JsonSerializerSettings() { ContractResolver = new CamelCasePropertyNamesContractResolver() });
                result["list"] = JsonConvert.DeserializeObject(list);
                result["result"] = 0;
            }
            catch (Exception ex)
            {
                result["list"] = null;
                result["result"] = 1;
                result["error"] = ex;
            }
        }
        public void AddKeyword(Dictionary<string, object> result)
        {
            try
            {
                var form = Context.Request.Form;
                var matchFileContent = form["matchFileContent"];
                var matchFileName = form["matchFileName"];
                var keywordStr = form["keywordStr"].ToString();
                // TryParse leaves mc false when the field is missing or is not "true" or "false",
                // so a bad value quietly disables the option.
                bool.TryParse(matchFileContent, out var mc);
                bool.TryParse(matchFileName, out var mf);
                // The split does no trimming, so "a, a" yields "a" and " a", which the duplicate
                // check treats as different words.
                string[] words = keywordStr.Split(',');
                bool isSame = ExistsSameWord(words);
                if (isSame)
                {
                    result["result"] = 1;
                    result["code"] = "sameWord";
                    result["message"] = "关键字存在重复";
                    return;
                }
                // The full unsplit keyword string goes to the stored-keyword check; EditKeyword
                // passes the edited record's id here instead of -1.
                isSame = WebsiteUtility.Instance.SensitiveWordFilterManagement.ExistsSameWord(keywordStr, -1);
                if (isSame)
                {
                    result["result"] = 1;
                    result["code"] = "sameWordWithAdded";
                    result["message"] = "关键字和已添加的关键字存在重复";
                    return;
                }
                WebsiteUtility.Instance.SensitiveWordFilterManagement.AddKeyword(new SensitiveWordInfo()
                {
                    MatchFileContent = mc,
                    MatchFileName = mf,
                    KeywordStr = keywordStr
                });
                result["result"] = 0;
            }
            catch (Exception ex)
            {
                result["result"] = 1;
                result["error"] = ex;
            }
        }
        public void EditKeyword(Dictionary<string, object> result)
        {
            try
            {
                var form = Context.Request.Form;
                var autoId = form["autoId"];
                var matchFileContent = form["matchFileContent"];
                var matchFileName = form["matchFileName"];
                var keywordStr = form["keywordStr"].ToString();
                // int.Parse throws on a missing or non-numeric autoId, which the catch turns into
                // "result" 1 with the exception.
                int id = int.Parse(autoId);
                bool.TryParse(matchFileContent, out var mc);
                bool.TryParse(matchFileName, out var mf);
                string[] words = keywordStr.Split(',');
                bool isSame = ExistsSameWord(words);
                if (isSame)
                {
                    result["result"] = 1;
                    result["code"] = "sameWord";
                    result["message"] = "关键字存在重复";
                    return;
                }
                isSame = WebsiteUtility.Instance.SensitiveWordFilterManagement.ExistsSameWord(keywordStr, id);
                if (isSame)
                {
                    result["result"] = 1;
                    result["code"] = "sameWordWithAdded";
                    result["message"] = "关键字和已添加的关键字存在重复";
                    return;
                }
                WebsiteUtility.Instance.SensitiveWordFilterManagement.EditKeyword(new SensitiveWordInfo()
                {
                    AutoId = id,
                    MatchFileContent = mc,
                    MatchFileName = mf,
                    KeywordStr = keywordStr
                });
                result["result"] = 0;
            }
            catch (Exception ex)
            {
                result["result"] = 1;
                result["error"] = ex;
            }
        }
        public void DeleteKeyword(Dictionary<string, object> result)
        {
            try
            {
                var form = Context.Request.Form;
                // On a missing or non-numeric id, TryParse leaves id at 0, and the delete is still
                // called with 0.
                int.TryParse(form["id"], out var id);
                WebsiteUtility.Instance.SensitiveWordFilterManagement.DeleteKeyword(id);
                result["result"] = 0;
            }
            catch (Exception ex)
            {
                result["result"] = 1;
                result["error"] = ex;
            }
        }
        /// <summary>
        /// Compares every pair of words with case-sensitive string equality and returns true at the
        /// first match. For example, with ["a","b","a"], i=0 and j=2 match, so it returns true. An
        /// empty or one-word array skips the outer loop and returns false.
        /// </summary>
        private bool ExistsSameWord(string[] arr) {
            var isSame = false;
            for (var i = 0; i < arr.Length - 1; i++)
            {
                for (var j = i + 1; j < arr.Length; j++)
                {
                    if (arr[i] == arr[j])
                    {
                        isSame = true;
                        break;
                    }
                }
                // The inner break only leaves the j loop, so this check stops the i loop as well
                // once a duplicate is found.
                if (isSame == true)
                {
                    break;
                }
            }
            return isSame;
        }
    }
}
