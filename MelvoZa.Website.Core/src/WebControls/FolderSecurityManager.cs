/*
 * Exposes a folder's conditional permission settings to the rich client. Each protected method
 * reads form values through PageHelper, builds or fetches strategy and condition objects, and
 * calls the security service with the current user's token. It then puts the service's return
 * code, or 0, in result["result"]. The strategy switches a folder's conditions on or off, while
 * the condition methods save, list and delete individual rules. Listing also rewrites each
 * condition's member XML so the client receives display names next to the stored ids.
 */
using MelvoZa.Document;
using MelvoZa.Security;
using MelvoZa.Website.Core;
using System;
using System.Collections.Generic;
using System.Xml;

namespace MelvoZa.Website.WebControls
{
    public class FolderSecurityManager : RichClientControl
    {
        /// <summary>
        /// 添加条件权限
        /// </summary>
        protected void SetFolderQySecurityStrategy(Dictionary<string, object> result)
        {
            int folderId = PageHelper.GetFormValue("folderId", 0);
            bool enabled = PageHelper.GetFormValue("enabled", false);
            bool enabledupSvrFile = PageHelper.GetFormValue("enabledupSvrFile", false);

            FolderQySecurityStrategy strategy = new FolderQySecurityStrategy();
            strategy.Enabled = enabled;
            strategy.EnabledupSvrFile = enabledupSvrFile;
            strategy.FolderId = folderId;
            // Turning the strategy off first deletes the folder's conditions, then saves the
            // disabled strategy; enabling saves the strategy only.
            if (!enabled)
            {
                WebsiteUtility.Instance.SecurityManagement.DeleteQyConditionByFolderId(WebsiteUtility.CurrentUserToken, folderId);
            }
            int res = WebsiteUtility.Instance.SecurityManagement.SetFolderQySecurityStrategy(WebsiteUtility.CurrentUserToken, strategy);
            result["result"] = res;
        }

        /// <summary>
        /// 获取文件夹的授权策略
        /// </summary>
        protected void GetFolderQySecurityStrategy(Dictionary<string, object> result)
        {
            int folderId = PageHelper.GetFormValue("folderId", 0);
            FolderQySecurityStrategy strategy;
            int res = WebsiteUtility.Instance.SecurityManagement.GetFolderQyStrategy(WebsiteUtility.CurrentUserToken, folderId, out strategy);
            result["result"] = res;
            // strategy is returned from the out parameter whatever the return code is.
            result["strategy"] = strategy;
        }

        /// <summary>
        /// 设置条件
        /// </summary>
        protected void SetQyCondition(Dictionary<string, object> result)
        {
            string conditionContent = PageHelper.GetFormValue("conditionContent", "");
            string conditionName = PageHelper.GetFormValue("ConditionName", "");
            int inheritConditionId = PageHelper.GetFormValue("InheritConId", 0);
            int folderId = PageHelper.GetFormValue("folderId", 0);
            bool inherit = PageHelper.GetFormValue("inherit", false);
            string member = PageHelper.GetFormValue("member", "");
            int permission = PageHelper.GetFormValue("permission", 0);
            // Both times default to DateTime.MinValue.Date when absent, and conditionId defaults
            // to 0; all values pass unchanged into the condition sent to SetQyCondition.
            DateTime startTime = PageHelper.GetFormValue("startTime", DateTime.MinValue.Date);
            DateTime endTime = PageHelper.GetFormValue("endTime", DateTime.MinValue.Date);
            int state = PageHelper.GetFormValue("state", 0);
            int conditionId = PageHelper.GetFormValue("conditionId", 0);
            SecQyCondition condition = new SecQyCondition();
            condition.ConditionContent = conditionContent;
            condition.ConditionName = conditionName;
            condition.EndTime = endTime;
            condition.FolderId = folderId;
            condition.Inherit = inherit;
            condition.Member = member;
            condition.Permission = permission;
            condition.StartTime = startTime;
            condition.State = state;
            condition.InheritConditionId = inheritConditionId;
            condition.ConditionId = conditionId;
            int res = WebsiteUtility.Instance.SecurityManagement.SetQyCondition(WebsiteUtility.CurrentUserToken, condition);
            result["result"] = res;
        }

        /// <summary>
        /// 取得文件夹权限
        /// </summary>
        protected void GetQyCondition(Dictionary<string, object> result)
        {
            int folderId = PageHelper.GetFormValue("folderId", 0);
            List<SecQyCondition> conditionList;
            int res = WebsiteUtility.Instance.SecurityManagement.GetQyCondition(WebsiteUtility.CurrentUserToken, folderId, out conditionList);
            result["result"] = res;
            //成员机构名称绑定
            for (int i = 0; i < conditionList.Count; i++)
            {
                SecQyCondition condition = conditionList[i];
                if (!string.IsNullOrEmpty(condition.Member))
                {
                    XmlDocument doc = new XmlDocument();
                    // Member holds XML whose root children each carry MemberId and MemberType
                    // elements. Each child is rebuilt as a Member element that keeps its inner XML
                    // and adds the looked-up name. The name is escaped so characters such as & and
                    // < stay valid XML. A child missing either element makes SelectSingleNode
                    // return null and the loop throw.
                    doc.LoadXml(condition.Member);
                    XmlElement root = doc.DocumentElement;
                    string m = "";
                    foreach (XmlNode node in root.ChildNodes)
                    {
                        string memberIdStr = node.SelectSingleNode("MemberId").InnerText;
                        string memberTypeStr = node.SelectSingleNode("MemberType").InnerText;
                        int memberId = Convert.ToInt32(memberIdStr);
                        int memberIdType = Convert.ToInt32(memberTypeStr);
                        string memberName = WebsiteUtility.Instance.OrgnizationManagement.GetMemberName(memberIdType, memberId, false);
                        m = m + "<Member>" + node.InnerXml + "<MemberName>" + System.Security.SecurityElement.Escape(memberName) + "</MemberName></Member>";
                    }
                    // The rebuilt list gets a fresh declaration and Members root and replaces the
                    // stored XML in the returned condition; conditions with an empty Member are
                    // returned unchanged.
                    m = "<?xml version=\"1.0\" encoding=\"utf-8\" ?><Members>" + m + "</Members>";
                    conditionList[i].Member = m;
                }
            }
            result["conditionList"] = conditionList;
        }

        /// <summary>
        /// 条件删除
        /// </summary>
        protected void DeleteQyCondition(Dictionary<string, object> result)
        {
            int conditionId = PageHelper.GetFormValue("conditionId", 0);
            // An id of 0, also the default when absent, skips the delete, and result is 0 either
            // way because the service's outcome is not read.
            if (conditionId != 0)
            {
                WebsiteUtility.Instance.SecurityManagement.DeleteQyConditionById(WebsiteUtility.CurrentUserToken, conditionId);
            }
            result["result"] = 0;
        }
    }
}
