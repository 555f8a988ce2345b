using MelvoZa.Document;
using Microsoft.AspNetCore.Http;
using System;
using System.Collections.Generic;

namespace MelvoZa.Website.Core.Utils
{
    /// <summary>
    /// 页面辅助静态类
    /// </summary>
    public static class MessageMark
    {
        /// <summary>
        /// 返回消息备注字符串
        /// </summary>
        /// <param name="IEDoc2Message"></param>
        /// <returns></returns>
        public static string GetMessageMark(IEDoc2MongoMessage IEDoc2Message)
        {
            string Remark = "";
            var MsgType = ((IEDoc2MongoMessage)IEDoc2Message).MsgType;
            var OptType = ((IEDoc2MongoMessage)IEDoc2Message).OptType;
            string MessageRemark = string.Empty;
            if (((IEDoc2MongoMessage)IEDoc2Message).Content != null && ((IEDoc2MongoMessage)IEDoc2Message).Content != "" && ((IEDoc2MongoMessage)IEDoc2Message).Content.IndexOf('{') == 0)
            {
                // Content is parsed only when its first character is '{', so plain-text content
                // never reaches the JSON parser; a non-object JSON value here makes the cast
                // throw.
                Newtonsoft.Json.Linq.JObject joContant = (Newtonsoft.Json.Linq.JObject)Newtonsoft.Json.JsonConvert.DeserializeObject(((IEDoc2MongoMessage)IEDoc2Message).Content);
                if (((Newtonsoft.Json.Linq.JContainer)(joContant))["MessageRemark"] != null)
                {
                    // The remark is read only from a top-level "MessageRemark" key; when it is
                    // absent, MessageRemark stays empty.
                    MessageRemark = Convert.ToString(((Newtonsoft.Json.Linq.JContainer)(joContant))["MessageRemark"].ToString());
                }
                if (((Newtonsoft.Json.Linq.JContainer)(joContant))["IsRename"] != null)
                {
                    bool IsRename = Convert.ToBoolean(((Newtonsoft.Json.Linq.JContainer)(joContant))["IsRename"].ToString());
                }
                if (((Newtonsoft.Json.Linq.JContainer)(joContant))["IsUpdateCode"] != null)
                {
                    bool IsUpdateCode = Convert.ToBoolean(((Newtonsoft.Json.Linq.JContainer)(joContant))["IsUpdateCode"].ToString());
                }
                if (((Newtonsoft.Json.Linq.JContainer)(joContant))["IsUpdateRemark"] != null)
                {
                    bool IsUpdateRemark = Convert.ToBoolean(((Newtonsoft.Json.Linq.JContainer)(joContant))["IsUpdateRemark"].ToString());
                }
                if (((Newtonsoft.Json.Linq.JContainer)(joContant))["OldName"] != null)
                {
                    string OldName = ((Newtonsoft.Json.Linq.JContainer)(joContant))["OldName"].ToString();
                }
                if (((Newtonsoft.Json.Linq.JContainer)(joContant))["ObjectName"] != null)
                {
                    string ObjectName = ((Newtonsoft.Json.Linq.JContainer)(joContant))["ObjectName"].ToString();
                }
            }
            System.Collections.Generic.List<string> lstMesssages = new System.Collections.Generic.List<string>();
            // Message types 2048 and 11 share one rule set keyed on OptType; any other type not
            // handled below falls through to the raw Content.
            if (MsgType == 2048 || MsgType == 11)
            {
                // For OptType 5000 and above, or 4003, the stored Content is returned as is, even
                // when it is JSON.
                if (OptType >= 5000 || OptType == 4003)
                {
                    // This returns Content untouched, so the caller receives the raw text or JSON.
                    return ((IEDoc2MongoMessage)IEDoc2Message).Content;
                }
                else if (OptType == 301 || OptType == 302 ||
                    OptType == 303 || OptType == 304 || OptType == 305)
                {
                    if (MessageRemark != null || MessageRemark != "")
                    {
                        return MessageRemark;
                    }
                    return "";
                }
                // Any other OptType under types 2048 and 11 yields an empty remark.
                return "";
            }
            else if (MsgType == 4)
            {
                if (MessageRemark != null || MessageRemark != "")
                {
                    return MessageRemark;
                }
                return "";
            }
            else if (MsgType == 32)
            {
                if (MessageRemark != null || MessageRemark != "")
                {
                    return MessageRemark;
                }
                return "";
            }
            // Types not listed above show the raw Content, which may be null.
            return ((IEDoc2MongoMessage)IEDoc2Message).Content;
        }
    }
    /// <summary>
    /// 公文发布辅助类
    /// </summary>
    public class PublishHelper
    {
        /// <summary>
        /// 获取公文发布信息
        /// </summary>
        /// <param name="code"></param>
        public static string GetTokenByPublishCode(string code)
        {
            IEDoc2FilePublish model;
            // model is set through the out parameter; when no publish record matches the code, it
            // stays null and the method returns an empty string.
            WebsiteUtility.Instance.DocumentManagement.GetFilePublisInfoByCode(code, out model);
            string newToken = string.Empty;
            if (model != null)
            {
                // The publisher's UserId is impersonated with the current access token so that the
                // issued token belongs to the publisher.
                WebsiteUtility.Instance.OrgnizationManagement.Impersonate(model.UserId, "", MelvoZa.Common.ImpersonateHelper.GetAccessToken(), out newToken);
                // The impersonation is undone straight away, so only the token string outlives
                // this call.
                WebsiteUtility.Instance.OrgnizationManagement.UndoImpersonate(newToken);
            }
            return newToken;
        }
    }
}
