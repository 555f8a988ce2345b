/*
 * Push-message feedback pairing a device token with a timestamp; the constructor starts the token
 * as an empty string rather than null.
 */
using System;

namespace MelvoZa.Website.Core.Model.MobileModels
{
    /// <summary>
    /// 推送消息反馈
    /// </summary>
    public class Feedback
    {
        
        public Feedback()
        {
            this.DeviceToken = string.Empty;
            this.Timestamp = DateTime.MinValue.Date;
        }

        public string DeviceToken { get; set; }

        public DateTime Timestamp { get; set; }    
    }
}
