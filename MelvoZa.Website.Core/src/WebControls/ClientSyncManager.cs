/*
 * Serves request handlers for client sync strategies and user client bindings. Each handler reads
 * its inputs from the posted form, calls the ClientSyncManagement service with the current user's
 * token, and writes the service's status code into result["result"]. Add, update and delete pass
 * form values through as given. The listing handler fetches every strategy, pages the list in
 * memory and expands each entry into a dictionary, adding names for the owning user, the server
 * folder and the included and refused members. Member lists are stored as delimited strings and
 * decoded by a private helper that the listing calls for both member fields.
 */
using MelvoZa.SyncEntry;
using System;
using System.Collections.Generic;

namespace MelvoZa.Website.WebControls
{
	/// <summary>
	/// Handlers receive the response dictionary from their caller and only add keys to it; none of
	/// them returns a value.
	/// </summary>
	public class ClientSyncManager : RichClientControl
	{
		/// <summary>
		/// Updates the strategy whose id is posted and sends every other field as the form holds
		/// it. Text fields that are absent reach the service as null, except name, which is read
		/// through PageHelper.GetFormValue with string.Empty given as the default.
		/// </summary>
		protected void UpdateClientSyncStrategy(Dictionary<string, object> result)
		{
			string strFormValue = (string)Context.Request.Form["id"];
			int nId = 0;
			// The empty check skips parsing, but TryParse would also leave nId at 0. For example,
			// a posted "abc" reaches the service as id 0.
			if (!string.IsNullOrEmpty(strFormValue))
			{
				int.TryParse(strFormValue, out nId);
			}
			string strName = PageHelper.GetFormValue("name", string.Empty);
			string strIncludeMembers = (string)Context.Request.Form["includeMembers"];
			string strRefuseMembers = (string)Context.Request.Form["refuseMembers"];
			int nServerFolderId = 0;
			int.TryParse((string)Context.Request.Form["serverFolderId"], out nServerFolderId);
			string strClientName = (string)Context.Request.Form["clientName"];
			string strClientPath = (string)Context.Request.Form["clientPath"];
			int nDirection = 1;
			int.TryParse((string)Context.Request.Form["direction"], out nDirection);
			int nMode = 1;
			int.TryParse((string)Context.Request.Form["mode"], out nMode);
			bool bRecursive = false;
			// bool.TryParse accepts only "true" or "false", in any letter case, so a posted "1" or
			// "on" leaves bRecursive false.
			bool.TryParse((string)Context.Request.Form["recursive"], out bRecursive);
			string strIncludeFileType = (string)Context.Request.Form["includeFileType"];
			string strRefuseFileType = (string)Context.Request.Form["refuseFileType"];
			string strConfig = (string)Context.Request.Form["config"];
			IEDoc2ClientSyncStrategy clientSyncStrategy;
			int nRes = WebsiteUtility.Instance.ClientSyncManagement.UpdateClientSyncStrategy(WebsiteUtility.CurrentUserToken, nId, 0, strName, strIncludeMembers, strRefuseMembers, nServerFolderId,
				strClientName, strClientPath, nDirection, nMode, bRecursive, strIncludeFileType, strRefuseFileType, strConfig, out clientSyncStrategy);				
			result["result"] = nRes;
		}

		/// <summary>
		/// Creates a strategy from the same form fields the update reads, without the id, and
		/// reports only the service status code.
		/// </summary>
		protected void AddClientSyncStrategy(Dictionary<string, object> result)
		{
			string strIncludeMembers = (string)Context.Request.Form["includeMembers"];
			string strRefuseMembers = (string)Context.Request.Form["refuseMembers"];
			int nServerFolderId = 0;
			int.TryParse((string)Context.Request.Form["serverFolderId"], out nServerFolderId);
			string strName = PageHelper.GetFormValue("name", string.Empty);
			string strClientName = (string)Context.Request.Form["clientName"];
			string strClientPath = (string)Context.Request.Form["clientPath"];
			int nDirection = 1;
			int.TryParse((string)Context.Request.Form["direction"], out nDirection);
			int nMode = 1;
			int.TryParse((string)Context.Request.Form["mode"], out nMode);
			bool bRecursive = false;
			bool.TryParse((string)Context.Request.Form["recursive"], out bRecursive);
			string strIncludeFileType = (string)Context.Request.Form["includeFileType"];
			string strRefuseFileType = (string)Context.Request.Form["refuseFileType"];
			string strConfig = (string)Context.Request.Form["config"];
			IEDoc2ClientSyncStrategy clientSyncStrategy;

			int nRes = WebsiteUtility.Instance.ClientSyncManagement.AddClientSyncStrategy(WebsiteUtility.CurrentUserToken, strName, 0, strIncludeMembers, strRefuseMembers, nServerFolderId,
				strClientName, strClientPath, nDirection, nMode, bRecursive, strIncludeFileType, strRefuseFileType, strConfig, out clientSyncStrategy);
			result["result"] = nRes;
		}
		/// <summary>
		/// Deletes by posted id; a missing or non-numeric id is sent as 0, and the service's code
		/// decides the outcome.
		/// </summary>
		protected void DeleteClientSyncStrategy(Dictionary<string, object> result)
		{
			string strFormValue = (string)Context.Request.Form["id"];
			int nId = 0;
			if (!string.IsNullOrEmpty(strFormValue))
			{
				int.TryParse(strFormValue, out nId);
			}			

			int nRes= WebsiteUtility.Instance.ClientSyncManagement.DeleteClientSyncStrategy(WebsiteUtility.CurrentUserToken, nId);
			result["result"] = nRes;
		}
        /// <summary>
        /// The service returns the whole strategy list, and this method cuts out the slice for
        /// pageNum and pageSize (form defaults 1 and 15). It then expands each entry in that slice
        /// with display names for its user, members and server folder.
        /// </summary>
        protected void GetAllSyncServerStrategy(Dictionary<string, object> result)
        {
            int pageSize = PageHelper.GetFormValue("pageSize", 15);
            int pageNum = PageHelper.GetFormValue("pageNum", 1);
            List<IEDoc2ClientSyncStrategy> listClientSync = new List<IEDoc2ClientSyncStrategy>();
            int nRes = WebsiteUtility.Instance.ClientSyncManagement.GetAllSyncServerStrategy(WebsiteUtility.CurrentUserToken, out listClientSync);
            List<Dictionary<string, object>> clientSyncStrategies = new List<Dictionary<string, object>>();
            int pageCount = 0;
            if (nRes == EDoc2WebsiteErrorCode.PASS)
            {
                // pageCount holds the total number of strategies returned, not a count of pages.
                // It stays 0 when the service call does not return PASS.
                pageCount = listClientSync.Count;
                int nCount = 0;
                // The loop starts at the first index of the requested page and stops after
                // pageSize added entries or at the list end. For example, pageNum 3 with pageSize
                // 15 starts at index 30 and takes up to 15 entries. A start index past the end
                // gives an empty page.
                for (int i = (pageNum - 1) * pageSize; i < listClientSync.Count; i++)
                {
                    if (nCount == pageSize)
                    {
                        break;
                    }
                    IEDoc2ClientSyncStrategy objClientSync = (IEDoc2ClientSyncStrategy)listClientSync[i];
                    // Null entries are skipped without counting toward pageSize, so the page takes
                    // the next non-null entries instead.
                    if (objClientSync != null)
                    {
                        Dictionary<string, object> clientSyncStrategy = new Dictionary<string, object>();
                        clientSyncStrategy["id"] = objClientSync.Id;
                        clientSyncStrategy["name"] = objClientSync.Name;
                        clientSyncStrategy["userId"] = objClientSync.UserId;
                        string strUserName = string.Empty;
                        string strUserLoginName = string.Empty;
                        // A user id of 0 skips the lookup, leaving name and login name empty; the
                        // same empty values are sent when the lookup finds no user.
                        if (objClientSync.UserId != 0)
                        {
                            MelvoZa.Dto.Org.BasicInfo user = OrgServiceFactory.UserService.GetBasicInfo(objClientSync.UserId);
                            if (user != null)
                            {
                                strUserName = user.Name;
                                strUserLoginName = user.Account;
                            }
                        }
                        clientSyncStrategy["userName"] = strUserName;
                        clientSyncStrategy["userLoginName"] = strUserLoginName;
                        // Both the raw member string and its decoded list are sent, for included
                        // and for refused members alike.
                        clientSyncStrategy["includeMems"] = objClientSync.IncludeMems;
                        clientSyncStrategy["includeMembers"] = this.GetUserListByMemberTypeAndId(objClientSync.IncludeMems);
                        clientSyncStrategy["refuseMems"] = objClientSync.RefuseMems;
                        clientSyncStrategy["refuseMembers"] = this.GetUserListByMemberTypeAndId(objClientSync.RefuseMems);
                        clientSyncStrategy["clientName"] = objClientSync.ClientName;
                        clientSyncStrategy["clientPath"] = objClientSync.ClientPath;
                        string strFolderName = string.Empty;
                        clientSyncStrategy["serverFolderId"] = objClientSync.ServerFolderId;
                        string strFolderPath = string.Empty;
                        MelvoZa.Document.IEDoc2Folder folder;
                        // Folder name and relative path stay empty unless this lookup yields a
                        // folder. The relative path is derived from the folder's full FolderPath.
                        WebsiteUtility.Instance.DocumentManagement.GetFolderById(objClientSync.ServerFolderId, out folder);
                        if (folder != null)
                        {
                            strFolderName = folder.FolderName;
                            WebsiteUtility.Instance.EDoc2FolderManagement.GetRelativePath(folder.FolderPath, out strFolderPath);
                        }
                        clientSyncStrategy["serverFolderName"] = strFolderName;
                        clientSyncStrategy["folderRelativePath"] = strFolderPath;
                        clientSyncStrategy["direction"] = objClientSync.Direction;
                        clientSyncStrategy["mode"] = objClientSync.Mode;
                        clientSyncStrategy["includeFileType"] = objClientSync.IncludeFileType;
                        clientSyncStrategy["recursive"] = objClientSync.Recursive;
                        clientSyncStrategy["refuseFileType"] = objClientSync.RefuseFileType;
                        clientSyncStrategy["config"] = objClientSync.Config;

                        clientSyncStrategies.Add(clientSyncStrategy);
                        nCount++;
                    }
                }
            }
            // These three keys are written even when the service call fails; in that case
            // clientSync is an empty list and pageCount is 0.
            result["pageCount"] = pageCount;
            result["clientSync"] = clientSyncStrategies;
            result["result"] = nRes;
        }
        /// <summary>
        /// Lists the clients bound to the posted userId (default 0) and flattens each one to
        /// userId, clientName, clientIp and macAddress. On a failed call or a null list, the
        /// response holds an empty list together with the service code.
        /// </summary>
        private void GetUserClientList(Dictionary<string, object> result)
        {
            int userId = PageHelper.GetFormValue("userId", 0);
            List<Dictionary<string, object>> userClientList = new List<Dictionary<string, object>>();
            List<IEDoc2UserClientInfo> listUserClient = new List<IEDoc2UserClientInfo>();
            int res = WebsiteUtility.Instance.ClientSyncManagement.GetUserClientList(WebsiteUtility.CurrentUserToken, userId, out listUserClient);
            if(res == EDoc2WebsiteErrorCode.PASS && listUserClient != null)
			{
                foreach (IEDoc2UserClientInfo objUserClient in listUserClient)
                {
                    Dictionary<string, object> userClient = new Dictionary<string, object>();
                    userClient["userId"] = objUserClient.UserId;
                    userClient["clientName"] = objUserClient.ClientName;
                    userClient["clientIp"] = objUserClient.ClientIp;
                    userClient["macAddress"] = objUserClient.ClientMacAddress;
                    userClientList.Add(userClient);
                }
            }
            result["userClient"] = userClientList;
            result["result"] = res;
        }
        /// <summary>
        /// Passes the posted user id and the client name, IP and MAC address to SetUserClient, with
        /// 0 or string.Empty given as defaults. Only the resulting status code is returned.
        /// </summary>
        private void AddUserClient(Dictionary<string, object> result)
        {
            int userId = PageHelper.GetFormValue("userId", 0);
            string clientName = PageHelper.GetFormValue("clientName", string.Empty);
            string clientIp = PageHelper.GetFormValue("clientIp", string.Empty);
            string strmacAddress = PageHelper.GetFormValue("macAddress", string.Empty);
            int res = WebsiteUtility.Instance.ClientSyncManagement.SetUserClient(WebsiteUtility.CurrentUserToken, userId, clientName, clientIp, strmacAddress);
            result["result"] = res;
        }

        /// <summary>
        /// Decodes a string of ';'-separated "id|type" entries into dictionaries holding memberId,
        /// memberType and, when the lookup for that type finds something, memberName. Empty or null
        /// input returns an empty list. For example, "12|3;7|;" gives one entry with memberId 12
        /// and memberType 3: "7|" has an empty type, and the trailing empty segment is skipped.
        /// </summary>
        private List<Dictionary<string, object>> GetUserListByMemberTypeAndId(string strMemberId)
        {
            List<Dictionary<string, object>> memberList = new List<Dictionary<string, object>>();
            if (string.IsNullOrEmpty(strMemberId))
            {
                return memberList;
            }
            string[] memberInfo = strMemberId.Split(';');
            foreach (string strId in memberInfo)
            {
                if (string.IsNullOrEmpty(strId))
                {
                    continue;
                }
                string[] strIdAndType = strId.Split('|');
                // Entries that lack either part are dropped. Parts after the second are ignored,
                // so "5|2|x" is read as id 5 and type 2.
                if (strIdAndType.Length < 2 || string.IsNullOrEmpty(strIdAndType[0]) || string.IsNullOrEmpty(strIdAndType[1]))
                {
                    continue;
                }
                string strrealId = strIdAndType[0];
                // Convert.ToInt32 throws FormatException for a non-numeric part, and this method
                // does not catch it.
                int nType = Convert.ToInt32(strIdAndType[1]);

                int iidntityId = Convert.ToInt32(strrealId);
                Dictionary<string, object> member = new Dictionary<string, object>();
                member["memberId"] = iidntityId;
                member["memberType"] = nType;
                // A type that matches none of the cases still adds the member, just without
                // memberName. Department and position lookups also require a PASS code, while user
                // and group lookups need only a non-null result.
                switch (nType)
                {
                    case (int)Dto.Org.MemberType.User:              // user
                        MelvoZa.Dto.Org.BasicInfo user = OrgServiceFactory.UserService.GetBasicInfo(iidntityId);
                        if (user != null)
                        {
                            member["memberName"] = user.Name;
                        }
                        break;
                    case (int)Dto.Org.MemberType.Department:          // department
                        MelvoZa.Dto.Org.DepartmentInfo department;
                        int departmentRes = WebsiteUtility.Instance.OrgnizationManagement.GetDepartmentByIdentityId(iidntityId, out department);
                        if (departmentRes == EDoc2WebsiteErrorCode.PASS && department != null)
                        {
                            member["memberName"] = department.Name;
                        }
                        break;
                    case (int)Dto.Org.MemberType.Position:              // position
                        MelvoZa.Dto.Org.PositionInfo position;
                        int positionRes = WebsiteUtility.Instance.OrgnizationManagement.GetPositionByIdentityId(iidntityId, out position);
                        if (positionRes == EDoc2WebsiteErrorCode.PASS && position != null)
                        {
                            member["memberName"] = position.Name;
                        }
                        break;
                    case (int)Dto.Org.MemberType.Group: // group
                        MelvoZa.Dto.Org.GroupInfo group = OrgServiceFactory.GroupService.GetGroupByIdentityId(iidntityId);
                        if (group != null)
                        {
                            member["memberName"] = group.Name;
                        }        
                        break;
                }

                memberList.Add(member);                
            }
            return memberList;
        }
    }
}
