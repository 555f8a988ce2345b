/*
 * Handles announcement requests from the posted form, passing the current user's token to the
 * system service for paging, creating, deleting and editing announcements. Every handler puts the
 * service's return code under "result", where 0 means success. Data keys are added only on
 * success.
 */
using System;
using System.Collections.Generic;
using MelvoZa.ICore;

namespace MelvoZa.Website.WebControls
{
    public class AnnouncementManager : RichClientControl
    {
        protected void GetAllAnnouncement(System.Collections.Generic.Dictionary<string, object> result)
        {
            // A missing pageNum or pageSize becomes 0 through Convert.ToInt32, and that 0 is
            // passed on to the service unchanged.
            int pageNum = Convert.ToInt32((string)Context.Request.Form["pageNum"]);
            int pageSize = Convert.ToInt32((string)Context.Request.Form["pageSize"]);
            var files = new List<Dictionary<string, object>>();
            Dictionary<string, object> file;
            List<IAnnouncement> list;
            int total;
            int retVal = WebsiteUtility.Instance.SystemManagement.GetAllAnnouncement(WebsiteUtility.CurrentUserToken, pageNum, pageSize, out total, out list);
            // On a non-zero code, only "result" is set. announcement and totalCount are left out,
            // so clients must check the code first.
            if (retVal != 0)
            {
                result["result"] = retVal;
                return;
            }
            foreach (IAnnouncement ann in list)
            {
                file = new Dictionary<string, object>();
                file["id"] = ann.AncId;
                file["ancTitle"] = ann.AncTitle;
                file["ancContent"] = ann.AncContent;
                file["ancCreateTime"] = ann.AncCreateTime;
                files.Add(file);
            }
            result["announcement"] = files;
            result["result"] = retVal;
            result["totalCount"] = total;
        }

        protected void CreateAnnouncement(System.Collections.Generic.Dictionary<string, object> result)
        {
            string ancTitle = (string)Context.Request.Form["ancTitle"];
            string ancContent = (string)Context.Request.Form["ancContent"];
            int ancId;
            DateTime ancCreateTime;
            int retVal = WebsiteUtility.Instance.SystemManagement.AddAnnouncement(WebsiteUtility.CurrentUserToken, ancTitle, ancContent, out ancId, out ancCreateTime);
            if (retVal == 0)
            {
                // The new id and creation time come back through out parameters, and they are
                // returned only when the service reports success.
                result["ancId"] = ancId;
                result["ancCreateTime"] = ancCreateTime;
            }
            result["result"] = retVal;
        }

        protected void DeleteAnnouncement(System.Collections.Generic.Dictionary<string, object> result)
        {
            string ancIds = (string)Context.Request.Form["ancIds"];
            // The posted id string goes to the service as is, without splitting or parsing here.
            int retVal = WebsiteUtility.Instance.SystemManagement.DeleteAnnouncement(WebsiteUtility.CurrentUserToken, ancIds);
            result["result"] = retVal;
        }

        protected void ChangeAnnouncement(System.Collections.Generic.Dictionary<string, object> result)
        {
            // The id must parse as an integer or Convert.ToInt32 throws before the service is
            // called.
            int ancId = Convert.ToInt32((string)Context.Request.Form["ancId"]);
            string ancTitle = (string)Context.Request.Form["ancTitle"];
            string ancContent = (string)Context.Request.Form["ancContent"];
            int retVal = WebsiteUtility.Instance.SystemManagement.ChangeAnnouncement(WebsiteUtility.CurrentUserToken, ancId, ancTitle, ancContent);
            result["result"] = retVal;
        }
    }
}
