using System;
using System.Collections.Generic;
using MelvoZa.ICore;

namespace MelvoZa.Services
{
    public partial interface ISystemManagement
    {
        int GetAllAnnouncement(string token, int pageNum, int pageSize, out int total, out List<IAnnouncement> announcements);

        int AddAnnouncement(string token, string title, string content, out int ancId, out DateTime createTime);

        int ChangeAnnouncement(string token, int ancId, string title, string content);

        int DeleteAnnouncement(string token, string ancIds);
    }
}
