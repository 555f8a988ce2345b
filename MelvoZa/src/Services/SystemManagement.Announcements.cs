using System;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MelvoZa.ICore;

namespace MelvoZa.Services
{
    /// <summary>
    /// Announcements to all users (table DmsAnnouncement).
    /// </summary>
    public partial class SystemManagement
    {
        /// <summary>
        /// A page (pageNum from 1) of the announcements, newest first; total counts them all.
        /// </summary>
        public int GetAllAnnouncement(string token, int pageNum, int pageSize, out int total, out List<IAnnouncement> announcements)
        {
            var all = _instance.DataProviderManager.DmsAnnouncementDataProvider.Select().OrderByDescending(a => a.AncCreateTime).ThenByDescending(a => a.AncId).ToList();
            total = all.Count;
            announcements = all.Skip((Math.Max(pageNum, 1) - 1) * pageSize).Take(pageSize).Cast<IAnnouncement>().ToList();
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Adds an announcement by the signed-in user; InvalidArgument for an empty title.
        /// </summary>
        public int AddAnnouncement(string token, string title, string content, out int ancId, out DateTime createTime)
        {
            ancId = 0;
            createTime = DateTime.Now;
            if (string.IsNullOrEmpty(title))
            {
                return (int)EDocErrorCode.InvalidArgument;
            }
            ancId = (int)_instance.DataProviderManager.DmsAnnouncementDataProvider.Insert(new DmsAnnouncementDataEntity
            {
                AncTitle = title, AncContent = content, AncCreateTime = createTime,
                AncCreateOperator = _instance.EDoc2Managers.SignedInUserManager.GetSignedInUserId(token)
            });
            return (int)EDocErrorCode.Success;
        }

        public int ChangeAnnouncement(string token, int ancId, string title, string content)
        {
            var provider = _instance.DataProviderManager.DmsAnnouncementDataProvider;
            DmsAnnouncementDataEntity announcement = provider.SelectByPrimaryKeys(ancId);
            if (announcement == null || string.IsNullOrEmpty(title))
            {
                return (int)EDocErrorCode.InvalidArgument;
            }
            announcement.AncTitle = title;
            announcement.AncContent = content;
            provider.Update(announcement);
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Deletes the announcements of the comma-separated ids; InvalidArgument at the first id that names none.
        /// </summary>
        public int DeleteAnnouncement(string token, string ancIds)
        {
            foreach (string id in (ancIds ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries))
            {
                if (!int.TryParse(id, out int ancId) || _instance.DataProviderManager.DmsAnnouncementDataProvider.DeleteByPrimaryKeys(ancId) == 0)
                {
                    return (int)EDocErrorCode.InvalidArgument;
                }
            }
            return (int)EDocErrorCode.Success;
        }
    }
}
