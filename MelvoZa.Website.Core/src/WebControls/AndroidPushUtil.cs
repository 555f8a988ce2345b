/*
 * Sends a single push message through the push service's REST interface in two steps. First it
 * gets an auth token by signing the app key, a timestamp and the master secret. Then it posts a
 * transmission message with an alert title and body to one client id. Credentials and endpoint
 * URLs live in static fields shared by all instances. Each construction reloads them from
 * configuration, so a caller must create an instance before pushing to get configured values.
 */
using MelvoZa.Package.Log;
using MelvoZa.Website.Model.MobileModels.GeTuiPush;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

using System.Security.Cryptography;
using MelvoZa.Website.Core;
using MelvoZa.Website.Core.Model.MobileModels;

namespace MelvoZa.Website.WebControls
{
    public class AndroidPushManage
    {
        /// <summary>
        /// 个推参数
        /// </summary>
        public static string Appid = "YOUR_GETUI_APPID";


        /// <summary>
        /// Static and publicly writable, so the constructor's reload changes the value for every
        /// instance and for any code reading it directly.
        /// </summary>
        public static string Appkey = "YOUR_GETUI_APPKEY";

        public static string Mastersecret = "YOUR_GETUI_MASTERSECRET";

        /// <summary>
        /// auth/sign接口地址
        /// </summary>
        public static string Auth_Sign_Url = $"https://restapi.getui.com/v1/{Appid}/auth_sign";
        /// <summary>
        /// 向单个用户推送消息接口
        /// </summary>
        public static string Auth_Push_Single_Url = $"https://restapi.getui.com/v1/{Appid}/push_single";

        /// <summary>
        /// Each value keeps its current static value as the default when its configuration key is
        /// absent.
        /// </summary>
        public AndroidPushManage()
        {
            Appid = PageHelper.GetConfigurationSettingsValue("APPID", Appid);
            Appkey = PageHelper.GetConfigurationSettingsValue("APPKEY", Appkey);
            Mastersecret = PageHelper.GetConfigurationSettingsValue("MASTERSECRET", Mastersecret);
            // The URLs are rebuilt after Appid is read, because their initializers captured the
            // Appid value from type initialization; the service's address is setting GeTuiUrl.
            string host = PageHelper.GetConfigurationSettingsValue("GeTuiUrl", "https://restapi.getui.com");
            Auth_Sign_Url = $"{host}/v1/{Appid}/auth_sign";
            Auth_Push_Single_Url = $"{host}/v1/{Appid}/push_single";
        }

        /// <summary>
        /// 推送给多个用户
        /// </summary>
        /// <param name="clientIdList">用户标识</param>
        /// <param name="content">推送的实体</param>
        /// <returns></returns>
        public string PushMessageToList(IEnumerable<string> clientIdList, string content)
        {
            //暂时只支持单个用户推送
            return "";
        }

        /// <summary>
        /// 向单个用户推送消息
        /// </summary>
        /// <param name="clientId">用户标识</param>
        /// <param name="content">推送的实体</param>
        ///  <param name="title">推送的标题信息</param>
        ///   <param name="desc">推送的描述信息</param>
        /// <returns></returns>
        public string PushMessageToSingle(string clientId,  PushMsg content, string title, string desc)
        {
            string timestamp =  MobilePushUtil.ConvertDateTimeInt(DateTime.Now).ToString();
            // The sign is a SHA-256 hash of the app key, timestamp and master secret joined
            // without separators. The same timestamp string is sent alongside it, so both sides
            // hash identical input.
            string sign = MobilePushUtil.GetSHA256HashFromString(Appkey + timestamp + Mastersecret);
            AuthSignModel authSignModel = new AuthSignModel()
            {
                sign = sign,
                timestamp = timestamp,
                appkey = Appkey
            };
            try
            {
                string authSignRequestParam = JsonConvert.SerializeObject(authSignModel);
                // The auth request is posted with an empty token because no token exists yet. Any
                // reply other than "ok" stops the push with "-1". If the reply can't be
                // deserialized into an object, the null access throws and ends in the catch block.
                var authSignResult = JsonConvert.DeserializeObject<AuthSignResultModel>(MobilePushUtil.RequestData(Auth_Sign_Url, authSignRequestParam, ""));
                if (authSignResult.result!="ok")
                {
                    return "-1";
                }
                var authToken = authSignResult.auth_token;

                // is_offline true with msgtype "transmission" sends a pass-through message that is
                // kept for clients that are offline.
                MessageModel messageModel = new MessageModel()
                {
                    appkey = Appkey,
                    is_offline = true,
                    msgtype = "transmission"
                };

                TransmissionModel transmission = new TransmissionModel()
                {
                    transmission_type = false,
                    transmission_content = JsonConvert.SerializeObject(content)
                };
                Push_InfoModel push_InfoModel = new Push_InfoModel();

                Push_InfoAlertModel push_InfoAlert = new Push_InfoAlertModel();
                push_InfoAlert.title = title;
                push_InfoAlert.body = desc;
                push_InfoModel.aps = push_InfoAlert;

                //初始化推送模型
                var pushSingleModel = new PushSingleModel
                {
                    message = messageModel,
                    transmission = transmission,
                    push_info = push_InfoModel,
                    cid = clientId,
                    requestid = Guid.NewGuid().ToString("N")
                };

                var auth_Single_RequestParam = JsonConvert.SerializeObject(pushSingleModel);
                // The token from the auth step goes with the push request. The raw response text
                // is returned to the caller unparsed.
                var singleResponse = MobilePushUtil.RequestData(Auth_Push_Single_Url, auth_Single_RequestParam, authToken);
                LogManager.Error("AndroidPushManage.PushMessageToSingle",
                    $"AndroidPushManage-----------requestParam:{auth_Single_RequestParam}   result:{singleResponse}");

                return singleResponse;
            }
            catch (Exception ex)
            {
                LogManager.Error("PushMessageToSingle Error:", ex.Message);
                LogManager.Error("PushMessageToSingle Error:", ex.Source);
            }
            // Reached only after an exception has been logged, so callers can tell this value
            // apart from "-1" and a service response.
            return "Unkno";
        }
    }

}
namespace MelvoZa.Website.WebControls
{
    public class TextMsgData
    {
        public string Title { get; set; }
        public string Description { get; set; }
    }

    public class PicMsgData
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public string PicUrl { get; set; }
    }

}
