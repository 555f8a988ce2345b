using MelvoZa.Common.Cache;
using MelvoZa.Data.DataEntities;
using MelvoZa.Document;
using MelvoZa.Dto.Org;
using MelvoZa.Dto.Org.Exceptions;
using MelvoZa.FileAgent;
using MelvoZa.Package.Log;
using MelvoZa.PermCtrl.DocPerm;
using MelvoZa.Team;
using MelvoZa.Watermark;
using Nest;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelvoZa.Website.WebControls
{
	public partial class OrgnizationManager : RichClientControl
	{
		protected void GetLoginOutTime(Dictionary<string, object> result)
		{
			string formValue = PageHelper.GetFormValue("token");
			string instanceCfgValue = WebsiteUtility.Instance.SystemManagement.GetInstanceCfgValue("LoginoutNumberConfig", "");
			int minutes = 0;
			int.TryParse(instanceCfgValue, out minutes);
			bool flag = false;
			bool enableGMP = WebsiteUtility.InstanceConfig.EnableGMP;
			DateTime dateTime = DateTime.MinValue;
			bool flag2 = false;
			if (!enableGMP)
			{
				minutes = 1441;
			}
			else
			{
				int currentTimeConfigrceLogoffTime = 0;
				dateTime = OrgServiceFactory.AuthenticationService.GetExpiredTime(formValue, ref currentTimeConfigrceLogoffTime);
				if (dateTime != DateTime.MinValue)
				{
					long? userChangeTimestamp = MelvoZa.Common.Cache.EDoc2CacheManager.GetUserChangeTimestamp(DateTime.Now);
					long? userChangeTimestamp2 = MelvoZa.Common.Cache.EDoc2CacheManager.GetUserChangeTimestamp(dateTime);
					int num = 0;
					long? num2 = userChangeTimestamp;
					long? num3 = userChangeTimestamp2;
					if (num2.GetValueOrDefault() < num3.GetValueOrDefault() && num2.HasValue && num3.HasValue)
					{
						num3 = userChangeTimestamp2;
						num2 = userChangeTimestamp;
						long? num4;
						if (!(num3.HasValue & num2.HasValue))
						{
							num4 = null;
						}
						else
						{
							long valueOrDefault = num3.GetValueOrDefault();
							long valueOrDefault2 = num2.GetValueOrDefault();
							num4 = valueOrDefault - valueOrDefault2;
						}
						long? num5 = num4;
						num = (int)num5.Value;
					}
					int num6 = num / 60;
					if (currentTimeConfigrceLogoffTime - minutes >= num6)
					{
						flag2 = true;
						result["loginoutminnum"] = currentTimeConfigrceLogoffTime - minutes;
					}
					flag = true;
				}
			}
			result["isshow"] = flag2;
			result["isloginout"] = flag;
		}

		protected void ResetToken(Dictionary<string, object> result)
		{
			string formValue = PageHelper.GetFormValue("token");
			int currentTimeConfigrceLogoffTime = 0;
			result["isrefresh"] = false;
			result["islogin"] = OrgServiceFactory.AuthenticationService.ResetToken(formValue, ref currentTimeConfigrceLogoffTime);
			if (currentTimeConfigrceLogoffTime > 0)
			{
				result["isrefresh"] = true;
			}
		}

		public void GetDepartmentEntityByCode(Dictionary<string, object> result)
		{
			string requestValue = PageHelper.GetRequestValue("code");
			PageHelper.GetRequestValue("ip");
			DepartmentInfo result2 = null;
			int departmentEntityByCode = WebsiteUtility.Instance.OrgnizationManagement.GetDepartmentEntityByCode(WebsiteUtility.CurrentUserToken, requestValue, ref result2);
			result["result"] = departmentEntityByCode;
			if (departmentEntityByCode == 0)
			{
				result["data"] = result2;
			}
		}

		public void GenerateAttachedToken(Dictionary<string, object> result)
		{
			string requestValue = PageHelper.GetRequestValue("token");
			result["data"] = WebsiteUtility.Instance.OrgnizationManagement.GenerateAttachedToken(requestValue);
			result["result"] = 0;
		}

		public void GetUserWrongCountByLoginName(Dictionary<string, object> result)
		{
			string requestValue = PageHelper.GetRequestValue("loginName");
			if (string.IsNullOrEmpty(requestValue))
			{
				result["result"] = 203;
				return;
			}
			MelvoZa.Dto.Org.UserInfo userByAccount = OrgServiceFactory.UserService.GetUserByAccount(requestValue);
			if (userByAccount == null)
			{
				result["result"] = 203;
				return;
			}
			result["result"] = 0;
			result["wrongCount"] = userByAccount.PasswordWrongCount;
		}

		public void GetDepartmentBydeptId(Dictionary<string, object> result)
		{
			int identityId = int.Parse(PageHelper.GetRequestValue("deptId"));
			PageHelper.GetRequestValue("token");
			int pageIndex = int.Parse(PageHelper.GetRequestValue("pageNum"));
			int num = 0;
			DepartmentInfo departmentByIdentityId = OrgServiceFactory.DepartmentService.GetDepartmentByIdentityId(identityId);
			if (departmentByIdentityId == null)
			{
				return;
			}
			MelvoZa.Dto.Org.OrgQueryInfo orgQueryInfo = new MelvoZa.Dto.Org.OrgQueryInfo();
			orgQueryInfo.OrgId = departmentByIdentityId.ID;
			orgQueryInfo.OrgType = OrganizationType.Department;
			orgQueryInfo.IsChild = true;
			orgQueryInfo.Status = UserStatus.Normal;
			orgQueryInfo.HideAdmin = true;
			MelvoZa.Dto.Org.OrgQueryInfo filter = orgQueryInfo;
			PageResult<IList<MelvoZa.Dto.Org.UserInfo>> userInfos = OrgServiceFactory.UserService.GetUserInfos(filter, pageIndex, 30);
			num = userInfos.Total;
			result["result"] = 0;
			result["users"] = userInfos.Info;
			result["totalCount"] = num;
		}

		public void GetChildUsersInUserGroup(Dictionary<string, object> result)
		{
			int userGroupIdentityId = int.Parse(PageHelper.GetRequestValue("userGroupId"));
			int pageNum = int.Parse(PageHelper.GetRequestValue("pageNum"));
			int pageSize = 0;
			int totalCount = 0;
			PageHelper.GetRequestValue("token");
			List<MelvoZa.Dto.Org.UserInfo> usersInUserGroupInfo = null;
			List<GroupInfo> childGroupsInUserGroup = null;
			int num = WebsiteUtility.Instance.OrgnizationManagement.GetPagedUserinfoInUserGroupinfo(WebsiteUtility.CurrentUserToken, userGroupIdentityId, pageNum, out pageSize, out totalCount, out usersInUserGroupInfo, out childGroupsInUserGroup);
			result["result"] = num;
			result["users"] = usersInUserGroupInfo;
			result["groups"] = childGroupsInUserGroup;
			result["totalCount"] = totalCount;
		}

		public void GetPositionById(Dictionary<string, object> result)
		{
			int identityId = int.Parse(PageHelper.GetRequestValue("positionId"));
			int pageIndex = int.Parse(PageHelper.GetRequestValue("pageNum"));
			int num = 0;
			PositionInfo positionByIdentityId = OrgServiceFactory.PositionService.GetPositionByIdentityId(identityId);
			List<MelvoZa.Dto.Org.UserInfo> list = new List<MelvoZa.Dto.Org.UserInfo>();
			if (positionByIdentityId != null)
			{
				MelvoZa.Dto.Org.OrgQueryInfo orgQueryInfo = new MelvoZa.Dto.Org.OrgQueryInfo();
				orgQueryInfo.OrgId = positionByIdentityId.ID;
				orgQueryInfo.OrgType = OrganizationType.Position;
				orgQueryInfo.IsChild = true;
				orgQueryInfo.Status = UserStatus.Normal;
				orgQueryInfo.HideAdmin = true;
				MelvoZa.Dto.Org.OrgQueryInfo filter = orgQueryInfo;
				PageResult<IList<MelvoZa.Dto.Org.UserInfo>> userInfos = OrgServiceFactory.UserService.GetUserInfos(filter, pageIndex, 30);
				num = userInfos.Total;
				list = userInfos.Info.ToList();
			}
			result["result"] = 0;
			result["users"] = list;
			result["totalCount"] = num;
		}

		public void GetUsersByPositionId(Dictionary<string, object> result)
		{
			int identityId = int.Parse(PageHelper.GetRequestValue("positionId"));
			int pageIndex = int.Parse(PageHelper.GetRequestValue("pageNum"));
			int num = 0;
			PositionInfo positionByIdentityId = OrgServiceFactory.PositionService.GetPositionByIdentityId(identityId);
			List<MelvoZa.Dto.Org.UserInfo> list = new List<MelvoZa.Dto.Org.UserInfo>();
			if (positionByIdentityId != null)
			{
				MelvoZa.Dto.Org.OrgQueryInfo orgQueryInfo = new MelvoZa.Dto.Org.OrgQueryInfo();
				orgQueryInfo.OrgId = positionByIdentityId.ID;
				orgQueryInfo.OrgType = OrganizationType.Position;
				orgQueryInfo.IsChild = false;
				orgQueryInfo.Status = UserStatus.Normal;
				orgQueryInfo.HideAdmin = true;
				MelvoZa.Dto.Org.OrgQueryInfo filter = orgQueryInfo;
				PageResult<IList<MelvoZa.Dto.Org.UserInfo>> userInfos = OrgServiceFactory.UserService.GetUserInfos(filter, pageIndex, 30);
				num = userInfos.Total;
				list = userInfos.Info.ToList();
			}
			result["result"] = 0;
			result["users"] = list;
			result["totalCount"] = num;
		}

		public void GetPermissionCountByUserIdentity(Dictionary<string, object> result)
		{
			string requestValue = PageHelper.GetRequestValue("identity");
			int result2 = 0;
			int num = 0;
			if (!int.TryParse(requestValue, out result2))
			{
				result["result"] = 1;
				return;
			}
			try
			{
				num = OrgServiceFactory.OrganizationService.GetPermissionCountByUserIdentity(result2);
				num += WebsiteUtility.Instance.DocumentManagement.GetUserObjPermByUserId(result2);
			}
			catch (AccountNotFoundException)
			{
				result["result"] = 203;
				return;
			}
			result["result"] = 0;
			result["countnum"] = num;
		}

		public void GetFileAndFolderPermissionCount(Dictionary<string, object> result)
		{
			string requestValue = PageHelper.GetRequestValue("identity");
			int result2 = 0;
			int fileAndFolderPermissionCount = 0;
			if (!int.TryParse(requestValue, out result2))
			{
				result["result"] = 1;
				return;
			}
			try
			{
				fileAndFolderPermissionCount = WebsiteUtility.Instance.DocumentManagement.GetFileAndFolderPermissionCount(result2);
			}
			catch (AccountNotFoundException)
			{
				result["result"] = 203;
				return;
			}
			result["result"] = 0;
			result["countnum"] = fileAndFolderPermissionCount;
		}

		public void RemoveFunAndObjPermissionsByUserId(Dictionary<string, object> result)
		{
			string requestValue = PageHelper.GetRequestValue("identity");
			string requestValue2 = PageHelper.GetRequestValue("newidentity");
			int result2 = 0;
			int result3 = 0;
			if (!int.TryParse(requestValue, out result2))
			{
				result["result"] = 7;
				return;
			}
			int.TryParse(requestValue2, out result3);
			BasicInfo basicInfo = OrgServiceFactory.UserService.GetBasicInfo(result2);
			if (basicInfo == null)
			{
				result["result"] = 4032;
				return;
			}
			try
			{
				WebsiteUtility.Instance.DocumentManagement.RemovePermissionsByUserId(WebsiteUtility.CurrentUserToken, result2, result3);
				OrgServiceFactory.FunctionService.DeleteMember(WebsiteUtility.CurrentUserInfo.ID, basicInfo.ID, MemberType.User);
			}
			catch (Exception)
			{
				result["result"] = 1;
				return;
			}
			result["result"] = 0;
		}

		protected void GetLogoutUserInformation(Dictionary<string, object> result)
		{
			int identityId = int.Parse((string)Context.Request.Form["userId"]);
			MelvoZa.Dto.Org.UserInfo userByIdentityId = OrgServiceFactory.UserService.GetUserByIdentityId(identityId);
			string s = "0";
			int result2 = 0;
			int num = 0;
			if (userByIdentityId.TopPersonalFolderId != 0)
			{
				IEDoc2Folder folder = null;
				WebsiteUtility.Instance.DocumentManagement.GetFolderById(userByIdentityId.TopPersonalFolderId, out folder);
				IFolderSizeChildCacheEntity folderSizeChildEntity = null;
				WebsiteUtility.Instance.DocumentManagement.GetFolderSizeChildCount(userByIdentityId.TopPersonalFolderId, out folderSizeChildEntity, false);
				s = (folder.FolderMaxFolderSize / 1024.0 / 1024.0).ToString("0");
				result2 = folderSizeChildEntity.ChildFolders;
				num = folderSizeChildEntity.ChildFiles;
			}
			int num2 = 0;
			WebsiteUtility.Instance.EDoc2Managers.EDoc2TeamManager.GetTeamCountByOwnerId(identityId, ref num2);
			int num3 = 0;
			num3 = OrgServiceFactory.OrganizationService.GetPermissionCountByUserIdentity(identityId);
			num3 += WebsiteUtility.Instance.DocumentManagement.GetUserObjPermByUserId(identityId);
			List<GroupInfo> userGroupsOfUser = default(List<GroupInfo>);
			WebsiteUtility.Instance.OrgnizationManagement.GetUserGroupsOfUser(identityId, out userGroupsOfUser);
			int fileAndFolderPermissionCount = WebsiteUtility.Instance.DocumentManagement.GetFileAndFolderPermissionCount(identityId);
			result["teamCount"] = num2;
			result["functionCount"] = num3;
			result["documentCount"] = fileAndFolderPermissionCount;
			result["userGroups"] = userGroupsOfUser.Count;
			result["FolderMaxSize"] = s;
			result["FolderCount"] = result2;
			result["FileCount"] = num;
		}

		protected void UserAssignment(Dictionary<string, object> result)
		{
			int num = -1;
			int docResult = 0;
			string text = (string)Context.Request.Form["isDelete"];
			int identityId = int.Parse((string)Context.Request.Form["leavingUserId"]);
			int identityId2 = int.Parse((string)Context.Request.Form["ndUserId"]);
			int id = int.Parse((string)Context.Request.Form["FolderId"]);
			bool flag = bool.Parse((string)Context.Request.Form["isDelete"]);
			MelvoZa.Dto.Org.UserBasicInfo userBasicInfoByIdentityId = OrgServiceFactory.UserService.GetUserBasicInfoByIdentityId(identityId);
			OrgServiceFactory.UserService.Logoffs(WebsiteUtility.CurrentUserInfo.ID, new List<string>
			{
				userBasicInfoByIdentityId.ID
			});
			List<PermCategory> permCategorys = default(List<PermCategory>);
			WebsiteUtility.Instance.DocumentManagement.GetPermCategoryList(WebsiteUtility.CurrentUserToken, 1, "zh-cn", out permCategorys);
			PermCategory permCategory = permCategorys.OrderByDescending((PermCategory p) => p.Perm).OrderByDescending((PermCategory x) => x.PermFolders).OrderByDescending((PermCategory x) => x.PermFiles)
				.OrderByDescending((PermCategory x) => x.PermFileVers)
				.OrderByDescending((PermCategory x) => x.PermFileAttachs)
				.FirstOrDefault();
			string AttachedToken = "";
			MelvoZa.AppService.CoreUtility.Instance.OrgnizationManagement.ImpersonateByLoginName("admin", "", MelvoZa.Common.ImpersonateHelper.GetAccessToken(), out AttachedToken);
			IEDoc2Folder folder = null;
			WebsiteUtility.Instance.DocumentManagement.GetFolderById(AttachedToken, userBasicInfoByIdentityId.TopPersonalFolderId, out folder);
			Dictionary<int, int> dictionary = default(Dictionary<int, int>);
			Dictionary<int, int> dictionary2 = default(Dictionary<int, int>);
			WebsiteUtility.Instance.PermModule.UserAssignmentGetChildrenDocPerm(folder, identityId2, "folder_name", "file_name", "desc", out dictionary, out dictionary2);
			int[] docIDArray = dictionary2.Keys.ToArray();
			int[] folderIDArray = dictionary.Keys.ToArray();
			try
			{
				if (flag)
				{
					num = WebsiteUtility.Instance.DocumentManagement.Delete(WebsiteUtility.CurrentUserToken, folderIDArray, docIDArray, true, true, false, "");
				}
				else
				{
					MelvoZa.Dto.Org.UserInfo currentUser = WebsiteUtility.CurrentUser;
					num = WebsiteUtility.Instance.DocumentManagement.MoveIgnorePerm(WebsiteUtility.CurrentUserToken, currentUser.IdentityId, currentUser.Name, folderIDArray, docIDArray, id, true, true);
					List<IDocPermissionEntry> list = new List<IDocPermissionEntry>();
					IDocPermissionEntry docPermissionEntry = WebsiteUtility.Instance.DocumentManagement.Init_DocPermissionEntry(0, 1, identityId2, "", permCategory.Perm, permCategory.PermFolders, permCategory.PermFiles, DateTime.MinValue.Date, DateTime.MinValue.Date);
					docPermissionEntry.PermFileVers = permCategory.PermFileVers;
					docPermissionEntry.PermCateId = permCategory.CateId;
					docPermissionEntry.PermFileAttachs = permCategory.PermFileAttachs;
					docPermissionEntry.PermType = 10;
					list.Add(docPermissionEntry);
					WebsiteUtility.Instance.DocumentManagement.SetFolderPermissions(AttachedToken, userBasicInfoByIdentityId.TopPersonalFolderId, list, null, null, true);
				}
				docResult = num;
				List<DmsTeamDataEntity> list2 = default(List<DmsTeamDataEntity>);
				WebsiteUtility.Instance.EDoc2Managers.EDoc2TeamManager.GetTeamListByOwnerId(identityId, out list2);
				if (list2.Count > 0)
				{
					for (int i = 0; i < list2.Count; i++)
					{
						num = MelvoZa.AppService.CoreUtility.Instance.TeamManagement.CreateTeamUser(AttachedToken, list2[i].TeamId, identityId2, 2, 1);
						num = MelvoZa.AppService.CoreUtility.Instance.TeamManagement.EditTeamOwnerForAdmin(WebsiteUtility.CurrentUserToken, list2[i].TeamId, 0, identityId2, true);
						num = MelvoZa.AppService.CoreUtility.Instance.TeamManagement.SetTeamUserStatusForAdmin(WebsiteUtility.CurrentUserToken, list2[i].TeamId, identityId, 3);
					}
				}
				int TeamCount = 0;
				List<TeamInfo> TeamList = default(List<TeamInfo>);
				WebsiteUtility.Instance.DocumentManagement.GetTeamChildrenById(identityId, 7, "team_createTime", true, 100, 1, out TeamCount, out TeamList);
				if (TeamCount > 0 && TeamList != null)
				{
					for (int j = 0; j < TeamList.Count; j++)
					{
						WebsiteUtility.Instance.TeamManagement.ExitTeamByUserId(TeamList[j].TeamId, identityId, 3, "QuitTeam");
					}
				}
				WebsiteUtility.Instance.DocumentManagement.RemovePermissionsByUserId(WebsiteUtility.CurrentUserToken, identityId, identityId2);
				OrgServiceFactory.FunctionService.DeleteMember(WebsiteUtility.CurrentUserInfo.ID, userBasicInfoByIdentityId.ID, MemberType.User);
				MelvoZa.AppService.CoreUtility.Instance.OrgnizationManagement.UndoImpersonate(AttachedToken);
			}
			catch (Exception)
			{
				result["Result"] = 1;
				return;
			}
			result["Result"] = docResult != 0 ? docResult : num;
		}

		protected void SaveMulticontrol(Dictionary<string, object> result)
		{
			result["result"] = 1;
			try
			{
				var createdata = Context.Request.Form["createdata"];
				var removedata = Context.Request.Form["removedata"];
				var configName = Context.Request.Form["configName"];
				var configVal = Context.Request.Form["configVal"];
				string instanceCfgValue = WebsiteUtility.Instance.SystemManagement.GetInstanceCfgValue((string)configName, "");
				if (instanceCfgValue != configVal)
				{
					configCache[(string)configName] = DateTime.Now.ToString("yyyyMMddHHmmss");
					WebsiteUtility.Instance.SystemManagement.SetConfigValue("", (string)configName, (string)configVal, true);
				}
				if (!string.IsNullOrWhiteSpace((string)createdata))
				{
					List<MulticontrolInfo> list = JsonConvert.DeserializeObject<List<MulticontrolInfo>>((string)createdata);
					if (list != null)
					{
						foreach (MulticontrolInfo item in list)
						{
							OrgServiceFactory.AuthenticationService.CreateMulticontrol(item);
						}
					}
				}
				if (!string.IsNullOrWhiteSpace((string)removedata))
				{
					List<MulticontrolInfo> list2 = JsonConvert.DeserializeObject<List<MulticontrolInfo>>((string)removedata);
					if (list2 != null)
					{
						foreach (MulticontrolInfo item2 in list2)
						{
							OrgServiceFactory.AuthenticationService.DeleteMulticontrol(item2.ID);
						}
					}
				}
				result["result"] = 0;
			}
			catch (Exception ex)
			{
				MelvoZa.Package.Log.LogManager.Debug("保存多端登录出错:" + ex, null);
			}
		}

		public void GetMulticontrolConfig(Dictionary<string, object> result)
		{
			var configName = Context.Request.Form["configName"];
			string instanceCfgValue = WebsiteUtility.Instance.SystemManagement.GetInstanceCfgValue((string)configName, "0");
			int result2 = 0;
			int.TryParse(instanceCfgValue, out result2);
			result["configval"] = result2;
		}

		protected void UpdateMulticontrol(Dictionary<string, object> result)
		{
			result["result"] = 1;
			try
			{
				int id = Convert.ToInt32((string)Context.Request.Form["ID"]);
				bool isopen = Convert.ToBoolean((string)Context.Request.Form["isOpen"]);
				MulticontrolInfo multicontrolInfo = OrgServiceFactory.AuthenticationService.SelectMulticontrolById(id);
				multicontrolInfo.IsOpen = isopen;
				OrgServiceFactory.AuthenticationService.UpdateMulticontrol(multicontrolInfo);
				result["result"] = 0;
			}
			catch (Exception ex)
			{
				MelvoZa.Package.Log.LogManager.Debug("保存多端登录状态出错:" + ex, null);
			}
		}

		protected void DeleteMulticontrol(Dictionary<string, object> result)
		{
			result["result"] = 1;
			try
			{
				int[] array = JsonConvert.DeserializeObject<int[]>((string)Context.Request.Form["ids"]);
				int[] array2 = array;
				foreach (int id in array2)
				{
					OrgServiceFactory.AuthenticationService.DeleteMulticontrol(id);
				}
				result["result"] = 0;
			}
			catch (Exception ex)
			{
				MelvoZa.Package.Log.LogManager.Debug("创建多端登录出错:" + ex, null);
			}
		}

		protected void SelectPageMulticontrol(Dictionary<string, object> result)
		{
			result["result"] = 1;
			try
			{
				string formValue = PageHelper.GetFormValue("pageNum");
				string formValue2 = PageHelper.GetFormValue("pageSize");
				string formValue3 = PageHelper.GetFormValue("title");
				int pageNum = 1;
				int pageSize = 10;
				int.TryParse(formValue, out pageNum);
				int.TryParse(formValue2, out pageSize);
				MelvoZa.Dto.Org.AuthenticationClientType clientType = (MelvoZa.Dto.Org.AuthenticationClientType)Convert.ToInt32(PageHelper.GetFormValue("clienttype"));
				List<MulticontrolInfo> list = new List<MulticontrolInfo>();
				int num = 0;
				list = OrgServiceFactory.AuthenticationService.SelectMulticontrol(clientType, formValue3, pageNum, pageSize, out num).ToList();
				result["result"] = 0;
				result["data"] = list;
				result["totalCount"] = num;
			}
			catch (Exception ex)
			{
				MelvoZa.Package.Log.LogManager.Debug("创建多端登录出错:" + ex, null);
			}
		}

		protected void CheckUserPwdValidity(Dictionary<string, object> result)
		{
			string username = PageHelper.GetFormValue("loginName", "");
			string text = PageHelper.GetFormValue("password", "");
			MelvoZa.Dto.Org.AuthenticationInfo arg = new MelvoZa.Dto.Org.AuthenticationInfo
			{
				Account = username,
				Password = text
			};
			MelvoZa.Dto.Org.AuthenticationClientInfo authenticationClientInfo = new MelvoZa.Dto.Org.AuthenticationClientInfo();
			authenticationClientInfo.ClientType = default(MelvoZa.Dto.Org.AuthenticationClientType);
			authenticationClientInfo.IP = "";
			MelvoZa.Dto.Org.AuthenticationClientInfo arg2 = authenticationClientInfo;
			bool value = OrgServiceFactory.AuthenticationService.SignInNotToken(arg, arg2);
			result["result"] = value;
		}

		protected void GetUserFuncPerm(Dictionary<string, object> result)
		{
			int formValue = PageHelper.GetFormValue("functionId", 0);
			string formValue2 = PageHelper.GetFormValue("token", "");
			int result2 = default(int);
			WebsiteUtility.Instance.SystemManagement.GetUserFuncPerm(formValue2, formValue, out result2);
			if (result2 == 0)
			{
				result["isperm"] = false;
			}
			else
			{
				result["isperm"] = true;
			}
		}

		public void CheckToken(Dictionary<string, object> result)
		{
			string token = WebsiteUtility.CurrentUserToken;
			if (WebsiteUtility.Instance.EDoc2Managers.SignedInUserManager.GetSignedInUserId(token) < 1)
			{
				result["result"] = 4;
			}
			else
			{
				result["result"] = 0;
			}
		}

		private void FillUsersOfChildrenDepartemts(DepartmentInfo deptParent, ref List<Dictionary<string, object>> listUserDict)
		{
			System.Collections.Generic.List<MelvoZa.Dto.Org.UserInfo> list = OrgServiceFactory.UserService.GetUsersInDepartment(deptParent.ID, false).ToList();
			if (list != null)
			{
				listUserDict.AddRange(from user in list
				select ToUserDict(user));
			}
			System.Collections.Generic.List<MelvoZa.Dto.Org.DepartmentInfo> result = default(System.Collections.Generic.List<MelvoZa.Dto.Org.DepartmentInfo>);
			if (WebsiteUtility.Instance.OrgnizationManagement.GetChildDepartments(deptParent.IdentityId, WebsiteUtility.CurrentUserToken, out result) == 0)
			{
				foreach (MelvoZa.Dto.Org.DepartmentInfo item in result)
				{
					FillUsersOfChildrenDepartemts(item, ref listUserDict);
				}
			}
		}
	}
}
