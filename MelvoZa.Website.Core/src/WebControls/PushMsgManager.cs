/*
 * Handles push-notification requests for a rich client control: SendPicTextMsg reads picture-text
 * message fields from the request, escapes them, builds a PushMsg and writes a numeric result code
 * into the caller's dictionary. Recipients are either every device found under a token ("{all}")
 * or a '|'-separated list of login names, each resolved to one device. Both DoSendMessage
 * overloads route by device type: Android devices (1) are pushed at once, one at a time, and iOS
 * devices (0) are gathered into payloads and sent as one batch, after which per-user message
 * records are built. One PushMsg instance is shared and changed across all recipients of a send.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MelvoZa.Common;
using MelvoZa.Dto.Org;
using MelvoZa.Website.Core.Model.MobileModels;
using MelvoZa.Package.Config;
using MelvoZa.Package.Log;
using Newtonsoft.Json;

namespace MelvoZa.Website.WebControls
{
    public class PushMsgManager : RichClientControl
    {
        delegate int DoSendMessageAll(IList<DeviceInfo> deviceList, PushMsg pushMsg, string title, string desc);
        delegate List<string> PushIosMessageToListDelegate(List<NotificationPayload> queue);

        protected void SendTextMsg(Dictionary<string, object> dic)
        {
            dic["result"] = 0;
        }

        protected void SendPicTextMsg(Dictionary<string, object> dic)
        {
            try
            {
                string toUsers = PageHelper.GetRequestValue("ToUsers");
                string appID = PageHelper.GetRequestValue("AppID");
                string alert = PageHelper.GetRequestValue("Alert");
                string title = PageHelper.GetRequestValue("Title");
                string desc = PageHelper.GetRequestValue("Description");
                string picUrl = PageHelper.GetRequestValue("PicUrl");
                string token = PageHelper.GetRequestValue("token");

                // Because && binds tighter than ||, the title/description pair is rejected only
                // when both are empty; one of them is enough. ToUsers, AppID, Alert and PicUrl are
                // each required.
                if (string.IsNullOrEmpty(toUsers) || string.IsNullOrEmpty(appID) || string.IsNullOrEmpty(alert) ||
                    string.IsNullOrEmpty(picUrl) || string.IsNullOrEmpty(title) && string.IsNullOrEmpty(desc))
                {
                    dic["result"] = -1000;
                    return;
                }

                // Single quotes become double quotes, then the text is escaped for embedding in a
                // JSON-like string. Backslashes are doubled first so the backslashes added later
                // are not doubled again. CRLF is folded to LF before LF becomes the literal four
                // characters \r\n; otherwise a stray \r would be left in front. Example: it's ->
                // it"s -> it\"s, and "a\r\nb" becomes a\r\nb as literal text.
                alert = alert.Replace("'", "\"");
                alert = alert.Replace("\\", "\\\\").Replace("\r\n", "\n").Replace("\n", @"\r\n").Replace("\"", "\\\"");
                title = title.Replace("'", "\"");
                title = title.Replace("\\", "\\\\").Replace("\r\n", "\n").Replace("\n", @"\r\n").Replace("\"", "\\\"");
                // Description may be empty when a title was given, so it is escaped only when
                // present to avoid calling Replace on null.
                if (!string.IsNullOrEmpty(desc))
                {
                    desc = desc.Replace("'", "\"");
                    desc = desc.Replace("\\", "\\\\").Replace("\r\n", "\n").Replace("\n", @"\r\n").Replace("\"", "\\\"");
                }
                if (!string.IsNullOrEmpty(picUrl))
                {
                    picUrl = picUrl.Replace("'", "\"");
                    picUrl = picUrl.Replace("\\", "\\\\").Replace("\r\n", "\n").Replace("\n", @"\r\n").Replace("\"", "\\\"");
                }

                PicTextMsg picTextData = new PicTextMsg
                {
                    ToUsers = toUsers,
                    AppID = appID,
                    Alert = alert,
                    Title = title,
                    Description = desc,
                    PicUrl = picUrl,
                    Token = token
                };

                PushMsg pushMsg = CreatePushMsg(picTextData);
                // "{all}" sends to every device registered under the token; anything else is read
                // as login names.
                if (picTextData.ToUsers.Equals("{all}"))
                {
                    // A broadcast cannot find devices without the token, so it stops early with
                    // -1.
                    if (string.IsNullOrEmpty(picTextData.Token))
                    {
                        dic["result"] = -1;
                        return;
                    }

                    IList<DeviceInfo> deviceList = GetAllUserDeviceInfo(picTextData.Token);

                    DoSendMessageAll handle = DoSendMessage;

                    // Invoke runs the send synchronously. Its return code is not used, so result
                    // reports 0 even when the device list was empty.
                    handle.Invoke(deviceList, pushMsg, title, desc);

                    dic["result"] = 0;
                }
                else
                {
                    // Example: "u1|u2" gives two login names, each resolved to its own device in
                    // DoSendMessage.
                    string[] users = picTextData.ToUsers.Split('|');
                    dic["result"] = DoSendMessage(users, pushMsg, title, desc);
                }
            }
            catch (Exception ex)
            {
                Console.Write("SendPicTextMsg:", ex);
                // Any exception in parsing, escaping or sending is reported to the caller as
                // -1001.
                dic["result"] = -1001;
            }
        }

        public int DoSendMessage(IList<DeviceInfo> deviceList, PushMsg pushMsg, string title, string desc)
        {
            // Returns -1 both for empty input and for a failure while sending, so callers cannot
            // tell the two apart.
            if (deviceList == null || deviceList.Count < 1 || pushMsg == null)
            {
                return -1;
            }

            try
            {
                List<int> toUserIdList = new List<int>();

                List<NotificationPayload> messageIPacketList = new List<NotificationPayload>();
                var androidPushManagement = new AndroidPushManage();
                foreach (var deviceInfo in deviceList)
                {
                    var deviceId = deviceInfo.DeviceId;
                    var deviceType = deviceInfo.DeviceType;
                    var userIdentityId = deviceInfo.UserInfo.IdentityId;

                    // Device type 0 is batched for iOS; type 1 is pushed to Android right away.
                    // Any other value is skipped.
                    if (deviceType == 0)
                    {
                        toUserIdList.Add(userIdentityId);

                        NotificationPayload packet = new NotificationPayload(deviceId, pushMsg.Alert, 1, "default");
                        // The PushMsg is serialized at this moment, so the payload carries
                        // whatever ToUserId the shared object holds then, which may be left over
                        // from an earlier Android recipient.
                        packet.AddCustom("pushMsg", new object[] { JsonConvert.SerializeObject(pushMsg) });
                        messageIPacketList.Add(packet);
                    }
                    else if (1 == deviceType)
                    {
                        // Sets ToUserId on the shared PushMsg; the value stays there for the
                        // recipients that follow.
                        pushMsg.ToUserId = userIdentityId;
                        androidPushManagement.PushMessageToSingle(deviceId, pushMsg, title, desc);
                    }
                }

                if (messageIPacketList.Count > 0)
                {
                    // The sandbox flag comes from configuration and defaults to true.
                    // GetDirectoryName drops the trailing separator of BaseDirectory, e.g.
                    // C:\site\bin\ -> C:\site\bin, so the certificate path becomes
                    // C:\site\bin\BigMobile_Key.p12.
                    IosPushManage ios = new IosPushManage(PageHelper.GetConfigurationSettingsValue("UseSandBox", true),
                        Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory) + @"\BigMobile_Key.p12", "<certificate-password>");
                    ios.PushMessageToList(messageIPacketList);

                    // Message records are built only for the iOS user ids and only when at least
                    // one iOS payload was queued.
                    AddPushMsgData(pushMsg, toUserIdList);
                }

                return 0;
            }
            catch (Exception ex)
            {
                Console.Write("DoSendMessage:", ex);
                return -1;
            }
        }

        public int DoSendMessage(string[] userList, PushMsg pushMsg, string title, string desc)
        {

            // Uses codes separate from the device-list overload: -2000 for missing input and -2
            // for an exception.
            if (userList == null || userList.Length < 1 || pushMsg == null)
            {
                return -2000;
            }

            // The try wraps the whole loop, so an exception while resolving one user stops the
            // send for all later users.
            try
            {
                List<int> toUserIdList = new List<int>();

                List<NotificationPayload> messageIPacketList = new List<NotificationPayload>();
                var androidPushManagement = new AndroidPushManage();
                foreach (var user in userList)
                {
                    int userIdentityId = 0;
                    string deviceId = string.Empty;
                    // Resolves the login name to an identity id and the device registered for it;
                    // -1 means no device was found, and that user is then skipped.
                    var deviceType = GetDeviceTypeByUserId(user, out userIdentityId, out deviceId);
                    if (deviceType == 0)
                    {
                        toUserIdList.Add(userIdentityId);

                        NotificationPayload packet = new NotificationPayload(deviceId, pushMsg.Alert, 1, "default");
                        packet.AddCustom("pushMsg", new object[] { JsonConvert.SerializeObject(pushMsg) });
                        messageIPacketList.Add(packet);
                    }
                    else if (1 == deviceType)
                    {
                        pushMsg.ToUserId = userIdentityId;
                        androidPushManagement.PushMessageToSingle(deviceId, pushMsg, title, desc);
                    }
                }

                if (messageIPacketList.Count > 0)
                {
                    IosPushManage ios = new IosPushManage(PageHelper.GetConfigurationSettingsValue("UseSandBox", true),
                        Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory) + @"\BigMobile_Key.p12", "<certificate-password>");
                    ios.PushMessageToList(messageIPacketList);

                    AddPushMsgData(pushMsg, toUserIdList);
                }

                return 0;
            }
            catch (Exception ex)
            {
                Console.Write("DoSendMessage:", ex);
                return -2;
            }
        }

        /// <summary>
        /// Reads AppID, Alert and MsgUrl by reflection, so any message object that exposes those
        /// properties can be passed. ShowType and Data are set only for TextMsg and PicTextMsg and
        /// stay unset for other types.
        /// </summary>
        private PushMsg CreatePushMsg(object objMsg)
        {
            PushMsg pm = new PushMsg();
            Type msgType = objMsg.GetType();
            pm.AppID = Convert.ToString(msgType.GetProperty("AppID").GetValue(objMsg, null));
            pm.Alert = Convert.ToString(msgType.GetProperty("Alert").GetValue(objMsg, null));
            // Timestamp with millisecond precision in local time, e.g. 2000-01-31 13:05:09.123.
            pm.CreateDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
            pm.PageUrl = Convert.ToString(msgType.GetProperty("MsgUrl").GetValue(objMsg, null));
            if (objMsg is TextMsg)
            {
                pm.ShowType = "Text";
                TextMsg tm = objMsg as TextMsg;
                pm.Data = new { Title = tm.Title, Description = tm.Description };
            }
            else if (objMsg is PicTextMsg)
            {
                pm.ShowType = "PicText";
                PicTextMsg ptm = objMsg as PicTextMsg;
                pm.Data = new { PicUrl = ptm.PicUrl, Title = ptm.Title, Description = ptm.Description };
            }

            return pm;
        }

        private void AddPushMsgData(PushMsg pushMsg, List<int> userIdList)
        {
            foreach (int item in userIdList)
            {
                // ToUserId on the shared PushMsg is overwritten per user, so after the loop it
                // holds the last id in the list.
                pushMsg.ToUserId = item;

                MsgInfo msgInfo = new MsgInfo();
                // A GUID without dashes gives a 32-character hex id for each record.
                msgInfo.Id = Guid.NewGuid().ToString().Replace("-", "");
                msgInfo.ToUserId = item;
                msgInfo.AppID = pushMsg.AppID;
                msgInfo.MsgAlert = pushMsg.Alert;
                msgInfo.ShowType = pushMsg.ShowType;
                msgInfo.MsgContent = JsonConvert.SerializeObject(pushMsg.Data);
                msgInfo.PageUrl = pushMsg.PageUrl;
                msgInfo.CreateDate = pushMsg.CreateDate;
            }
        }

        // type: 0:IOS, 1:Android
        private int GetDeviceTypeByUserId(string userName, out int userIdentityId, out string deviceId)
        {
            // -1 is returned unless the user's metadata holds a MobileDeviceId entry with a
            // DeviceId.
            int deviceType = -1;
            deviceId = "";

            var accessToken = new AccessToken().GetAccessToken();

            string ticket;
            // 模拟用户登录
            WebsiteUtility.Instance.OrgnizationManagement.ImpersonateByLoginName(userName, string.Empty, accessToken,
                out ticket);

            UserBasicInfo user = OrgServiceFactory.UserService.GetCurrentUserBasicInfo(ticket);
            // If no user info comes back, this line throws and the calling overload returns -2.
            userIdentityId = user.IdentityId;
            MetadataInfo metadata = OrgServiceFactory.MetadataService.GetMetadata(user.ID, MetadataType.类型实例);
            if (metadata != null)
            {
                // The metadata value is read dynamically; the DeviceId and Type entries inside
                // MobileDeviceId hold the device identifier and its 0/1 type.
                dynamic mobileDevice = metadata.Value["MobileDeviceId"];

                if (mobileDevice != null && mobileDevice["DeviceId"] != null)
                {
                    deviceId = Convert.ToString(mobileDevice["DeviceId"].Value);
                    deviceType = Convert.ToInt32(mobileDevice["Type"].Value);
                    LogManager.Info("Push message deviceId:" + deviceId + " type:" + deviceType);
                }
            }
            else
            {
                LogManager.Info("metadata is null");
            }

            return deviceType;
        }

        private IList<DeviceInfo> GetAllUserDeviceInfo(string token)
        {
            IList<DeviceInfo> deviceInfoList = new List<DeviceInfo>();
            // Fetches every metadata record under the token for the "DeviceId" key; each record is
            // for one object, and its ObjectId is used as the user id.
            var metadatas = OrgServiceFactory.MetadataService.GetMetadatas(token, "DeviceId");
            foreach (var metadata in metadatas)
            {
                try
                {
                    // Only records of type 类型实例 carry device data; others are passed over.
                    if (metadata == null || metadata.Type != MetadataType.类型实例)
                        continue;

                    var objId = metadata.ObjectId;
                    var user = OrgServiceFactory.UserService.GetUserById(objId);

                    var mobileDevice = metadata.Value["MobileDeviceId"];
                    if (mobileDevice == null || mobileDevice.Value == null)
                        continue;

                    // The value is cast through object to a dictionary. A missing key there throws
                    // KeyNotFoundException, which the catch below turns into skipping the record.
                    var mobileDeviceValue = (Dictionary<string, IMetadataValue>)(object)mobileDevice.Value;
                    if (mobileDeviceValue["DeviceId"] == null || mobileDeviceValue["Type"] == null)
                        continue;

                    var deviceId = Convert.ToString(mobileDeviceValue["DeviceId"].Value);
                    var deviceType = Convert.ToInt32(mobileDeviceValue["Type"].Value);

                    // A device is listed only when its user exists and the device id is not empty;
                    // a Type of any number is accepted here, and DoSendMessage later ignores types
                    // other than 0 and 1.
                    if (user != null && !string.IsNullOrEmpty(deviceId))
                    {
                        deviceInfoList.Add(new DeviceInfo
                        {
                            DeviceId = deviceId,
                            DeviceType = deviceType,
                            UserInfo = user,
                        });

                    }
                }
                catch (Exception)
                {
                    // A failure on one record drops only that record; the remaining records are
                    // still processed.
                    continue;
                }
            }

            return deviceInfoList;
        }
    }
}
