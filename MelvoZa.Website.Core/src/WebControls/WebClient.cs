using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using MelvoZa.AppService.Core;
using MelvoZa.Dto.Org;
using MelvoZa.Document;
using MelvoZa.FileAgent;
using MelvoZa.Team;

namespace MelvoZa.Website.WebControls
{
	public partial class WebClient : RichClientControl
	{
		protected void GetUserByTokenInPreview(Dictionary<string, object> result)
		{
			string requestValue = PageHelper.GetRequestValue("token");
			string requestValue2 = PageHelper.GetRequestValue("browserPlatform");
			int systemType = string.IsNullOrEmpty(requestValue2) ? (-1) : Convert.ToInt32(requestValue2);
			UserInfo userInfo;
			if (WebsiteUtility.Instance.OrgnizationManagement.GetCurrentUserInfo(requestValue, out userInfo, true) == 0)
			{
				result["result"] = 0;
				result["systemInfo"] = new SystemManager().GetSystemInfoBasic(systemType);
				result["userInfo"] = (Dictionary<string, object>)UserUtils.GetUserExtDic(userInfo, requestValue);
				result["productInfo"] = new ProdMesManager().GetProdMesPage();
			}
			else
			{
				result["result"] = 4;
			}
		}

		protected void GetGlobalInfoForPublish(Dictionary<string, object> result)
		{
			string requestValue = PageHelper.GetRequestValue("browserPlatform");
			int num = ((!string.IsNullOrEmpty(requestValue)) ? Convert.ToInt32(requestValue) : (-1));
			result["result"] = 0;
			result["productInfo"] = new ProdMesManager().GetProdMesPage();
			result["loginPageUrl"] = WebsiteUtility.InstanceConfig?.LoginPageUrl ?? PageHelper.GetConfigurationSettingsValue("MelvoZa.loginPageUrl", "/api/auth/login");
		}

		protected Dictionary<string, object> GetFolderDict(IEDoc2Folder folder, string token)
		{
			TeamInfo team = null;
			if (folder == null || folder.FolderId < 1)
			{
				return null;
			}
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			dictionary["type"] = ((folder.FolderType == 1) ? 1 : 4);
			dictionary["id"] = folder.FolderId;
			string[] array = folder.FolderPath.Split(new char[1] { '\\' });
			if (folder.FolderId == 1)
			{
				dictionary["name"] = WebsiteUtility.GetCompanyName();
			}
			else if (folder.ParentFolderId == 2)
			{
				dictionary["name"] = WebsiteUtility.GetPersonalSpaceName();
			}
			else
			{
				if (folder.FolderPath.StartsWith(_topTeamFolderId.ToString()) && (array.Length == 2 || array.Length == 3))
				{
					WebsiteUtility.Instance.TeamManagement.GetTeamInfoByFolderId(Convert.ToInt32(array[1]), out team);
				}
				if (folder.FolderPath.StartsWith(_topTeamFolderId.ToString()) && array.Length == 2 && team != null && team.TeamStatus == 1)
				{
					dictionary["name"] = team.TeamName;
					dictionary["teamId"] = team.TeamId;
					dictionary["teamRemark"] = team.TeamRemark;
					dictionary["teamModifyTime"] = team.TeamModifyTime;
					dictionary["teamIconTimestamp"] = team.TeamIconModifyTime?.Ticks.ToString();
					WebsiteUtility.Instance.TeamManagement.GetTeamUserInfoByTeamId(token, team.TeamId, out var teamUserInfo);
					if (teamUserInfo != null)
					{
						dictionary["currentTeamUserType"] = teamUserInfo.UserType;
						dictionary["currentTeamUserStatus"] = teamUserInfo.UserStatus;
					}
					WebsiteUtility.Instance.TeamManagement.GetStickOfTeams(token, out var stickListInfo);
					if (stickListInfo != null)
					{
						if (stickListInfo.Where((EDoc2StickListInfo m) => m.StickObject == team.TeamId.ToString()).FirstOrDefault() == null)
						{
							dictionary["isStick"] = "0";
						}
						else
						{
							dictionary["isStick"] = "1";
						}
					}
				}
				else
				{
					dictionary["name"] = folder.FolderName;
				}
			}
			IEDoc2Folder folder2 = null;
			WebsiteUtility.Instance.DocumentManagement.GetFolderById(token, folder.ParentFolderId, out folder2);
			if (folder2 != null && folder2.FolderId > 0)
			{
				if (folder.FolderPath.StartsWith(_topTeamFolderId.ToString()) && array.Length == 3 && team != null && team.TeamStatus == 1)
				{
					dictionary["parentFolderName"] = team.TeamName;
				}
				else
				{
					dictionary["parentFolderName"] = folder2.FolderName;
				}
			}
			else
			{
				dictionary["parentFolderName"] = "";
			}
			dictionary["size"] = folder.FolderSize;
			dictionary["alertSize"] = folder.FolderAlertSize;
			WebsiteUtility.Instance.EDoc2FolderManagement.GetFolderNamePath(folder.FolderPath, out var namePath);
			(string, int) forbiddenFileExtensions = GetForbiddenFileExtensions(folder, out var inherits);
			dictionary["forbiddenFileExtensions"] = forbiddenFileExtensions.Item1;
			dictionary["folderExtensionVerifyType"] = forbiddenFileExtensions.Item2;
			dictionary["forbiddenFileExtensionsInherits"] = inherits;
			dictionary["maxFolderSize"] = folder.FolderMaxFolderSize;
			dictionary["maxFileSize"] = folder.FolderMaxFileSize;
			dictionary["createTime"] = folder.FolderCreateTime;
			dictionary["namePath"] = namePath;
			int folderCreateOperator = folder.FolderCreateOperator;
			dictionary["creatorId"] = folderCreateOperator;
			dictionary["creatorName"] = folder.FolderCreateOperatorName;
			dictionary["code"] = folder.FolderCode;
			dictionary["state"] = folder.FolderState;
			dictionary["modifyTime"] = folder.FolderModifyTime;
			dictionary["securityLevel"] = folder.SecurityLevelId;
			dictionary["childFolderCount"] = folder.FolderChildFoldersCount;
			dictionary["childFileCount"] = folder.FolderChildFilesCount;
			dictionary["path"] = folder.FolderPath;
			dictionary["folderType"] = folder.FolderType;
			dictionary["isDeleted"] = folder.IsDeleted;
			dictionary["editorId"] = folder.FolderModifyOperator;
			dictionary["editorName"] = folder.FolderModifyOperatorName;
			dictionary["parentFolderId"] = folder.ParentFolderId;
			dictionary["remark"] = folder.FolderRemark;
			WebsiteUtility.Instance.EDoc2FolderManagement.CalculatePermission(token, folder.FolderId, out var nRes);
			if (nRes == 0)
			{
				nRes = 1;
			}
			dictionary["permission"] = nRes;
			string reValue = "";
			WebsiteUtility.Instance.DocumentManagement.GetFolderCfgById(GetTokenByCondition(), folder.FolderId, 2, ref reValue);
			dictionary["enabledFolderTypeSet"] = reValue;
			int nresult = 0;
			bool flag = WebsiteUtility.Instance.DocumentManagement.CheckRepeatedFileNameForbidden(GetTokenByCondition(), folder.FolderId, value: false, ref nresult);
			dictionary["repeatedFileNameForbidden"] = flag;
			UploadType type = null;
			int uploadType = 0;
			WebsiteUtility.Instance.DocumentManagement.GetFolderUploadType(folder.FolderId, value: true, ref type, ref uploadType);
			dictionary["uploadType"] = ((type == null) ? 0 : type.Id);
			bool flag2 = WebsiteUtility.Instance.SystemManagement.ExistFolderFavor(GetTokenByCondition(), folder.FolderId.ToString());
			dictionary["isfavorite"] = flag2;
			bool flag3 = false;
			if (WebsiteUtility.InstanceConfig.ContentSafeEngine != "MelvoZa")
			{
				flag3 = WebsiteUtility.Instance.DocumentManagement.IsSecurityFolder(token, folder.FolderId);
			}
			dictionary["isSecFolder"] = flag3;
			if (folder.FolderId == _topTeamFolderId)
			{
				bool value = true;
				WebsiteUtility.Instance.TeamManagement.GetCurrentUserType(GetTokenByCondition(), ref value);
				dictionary["isCurrentTeamUserOutside"] = value;
			}
			if (folder.FolderPath.StartsWith(_topTeamFolderId.ToString()))
			{
				WebsiteUtility.Instance.DocumentManagement.GetFolderSizeChildCount(folder.FolderId, out var entity);
				dictionary["folderSize"] = entity.FolderSize;
				dictionary["childFolders"] = entity.ChildFolders;
				dictionary["childFiles"] = entity.ChildFiles;
				dictionary["childFolderCurr"] = entity.ChildFolderCurr;
				dictionary["childFileCurr"] = entity.ChildFileCurr;
			}
			return dictionary;
		}

		protected Dictionary<string, object> NewGetFolderDict(IEDoc2Folder folder)
		{
			if (folder == null || folder.FolderId < 1)
			{
				return null;
			}
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			dictionary["type"] = ((folder.FolderType == 1) ? 1 : 4);
			dictionary["id"] = folder.FolderId;
			if (folder.FolderId == 1)
			{
				dictionary["name"] = SR.GetString("docFuncCompany");
			}
			else if (folder.ParentFolderId == 2)
			{
				dictionary["name"] = SR.GetString("docFuncPersonal");
			}
			else
			{
				dictionary["name"] = folder.FolderName;
			}
			dictionary["size"] = 0;
			dictionary["alertSize"] = folder.FolderAlertSize;
			dictionary["maxFolderSize"] = folder.FolderMaxFolderSize;
			dictionary["maxFileSize"] = folder.FolderMaxFileSize;
			dictionary["createTime"] = folder.FolderCreateTime;
			dictionary["creatorId"] = folder.FolderCreateOperator;
			dictionary["creatorName"] = folder.FolderCreateOperatorName;
			dictionary["code"] = folder.FolderCode;
			dictionary["state"] = folder.FolderState;
			dictionary["modifyTime"] = folder.FolderModifyTime;
			dictionary["securityLevel"] = folder.SecurityLevelId;
			dictionary["childFolderCount"] = folder.FolderChildFoldersCount;
			dictionary["childFileCount"] = folder.FolderChildFilesCount;
			dictionary["path"] = folder.FolderPath;
			dictionary["folderType"] = folder.FolderType;
			dictionary["isDeleted"] = folder.IsDeleted;
			return dictionary;
		}

		protected Dictionary<string, object> GetFolderDict(EDoc2FolderInfo folder, TeamInfo team, TeamUserInfo teamUser, string token)
		{
			if (folder == null || folder.Id < 1)
			{
				return null;
			}
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			dictionary["type"] = ((folder.FolderType == 1) ? 1 : 4);
			dictionary["id"] = folder.Id;
			if (folder.Id == 1)
			{
				dictionary["name"] = WebsiteUtility.GetCompanyName();
			}
			else if (folder.ParentFolderId == 2)
			{
				dictionary["name"] = WebsiteUtility.GetPersonalSpaceName();
			}
			else
			{
				dictionary["name"] = team.TeamName;
			}
			dictionary["size"] = folder.Size;
			dictionary["alertSize"] = folder.AlertSize;
			dictionary["forbiddenFileExtensions"] = folder.ForbiddenFileExtensions;
			dictionary["maxFolderSize"] = folder.MaxFolderSize;
			dictionary["maxFileSize"] = folder.MaxFileSize;
			dictionary["createTime"] = folder.CreateTime;
			dictionary["creatorId"] = team.TeamOwner;
			dictionary["creatorName"] = team.TeamOwnerName;
			dictionary["code"] = folder.Code;
			dictionary["state"] = folder.State;
			dictionary["modifyTime"] = team.TeamModifyTime;
			dictionary["securityLevel"] = folder.SecurityLevel;
			dictionary["childFolderCount"] = folder.ChildFolderCount;
			dictionary["childFileCount"] = folder.ChildFileCount;
			dictionary["path"] = folder.Path;
			WebsiteUtility.Instance.DocumentManagement.GetFolderById(folder.Id, out var folder2);
			WebsiteUtility.Instance.EDoc2FolderManagement.GetFolderNamePath(folder2.FolderPath, out var namePath);
			dictionary["namePath"] = namePath;
			dictionary["folderType"] = folder.FolderType;
			dictionary["needDownloadDesc"] = folder.NeedDownloadDesc;
			dictionary["parentFolderId"] = folder.ParentFolderId;
			dictionary["parentFolderName"] = folder.ParentFolderName;
			dictionary["parentFolderId"] = folder.ParentFolderId;
			dictionary["remark"] = team.TeamRemark;
			dictionary["permission"] = folder.Permission;
			dictionary["uploadType"] = folder.UploadType;
			dictionary["isfavorite"] = folder.isfavorite;
			dictionary["teamId"] = team.TeamId;
			dictionary["teamName"] = team.TeamName;
			dictionary["teamOwner"] = team.TeamOwner;
			dictionary["teamStatus"] = team.TeamStatus;
			dictionary["teamCreateTime"] = team.TeamCreateTime;
			dictionary["teamModifyTime"] = team.TeamModifyTime;
			dictionary["teamRemark"] = team.TeamRemark;
			dictionary["currentTeamUserType"] = teamUser.UserType;
			dictionary["currentTeamUserStatus"] = teamUser.UserStatus;
			return dictionary;
		}

		protected Dictionary<string, object> GetFolderDict(EDoc2FolderInfo folder, string token)
		{
			TeamInfo teamInfo = null;
			if (folder == null || folder.Id < 1)
			{
				return null;
			}
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			dictionary["type"] = ((folder.FolderType == 1) ? 1 : 4);
			dictionary["id"] = folder.Id;
			string[] array = folder.Path.Split(new char[1] { '\\' });
			if (folder.Id == 1)
			{
				dictionary["name"] = WebsiteUtility.GetCompanyName();
			}
			else if (folder.ParentFolderId == 2)
			{
				dictionary["name"] = WebsiteUtility.GetPersonalSpaceName();
			}
			else
			{
				if (folder.Path.StartsWith(_topTeamFolderId.ToString()) && (array.Length == 2 || array.Length == 3))
				{
					WebsiteUtility.Instance.TeamManagement.GetTeamInfoByFolderId(Convert.ToInt32(array[1]), out teamInfo);
				}
				if (folder.Path.StartsWith(_topTeamFolderId.ToString()) && array.Length == 2 && teamInfo != null && teamInfo.TeamStatus == 1)
				{
					dictionary["name"] = teamInfo.TeamName;
					dictionary["teamId"] = teamInfo.TeamId;
					dictionary["teamModifyTime"] = teamInfo.TeamModifyTime;
					dictionary["teamIconTimestamp"] = teamInfo.TeamIconModifyTime?.Ticks.ToString();
				}
				else
				{
					dictionary["name"] = folder.Name;
				}
			}
			IEDoc2Folder folder2 = null;
			WebsiteUtility.Instance.DocumentManagement.GetFolderById(token, folder.ParentFolderId, out folder2);
			if (folder2 != null && folder2.FolderId > 0)
			{
				if (folder.Path.StartsWith(_topTeamFolderId.ToString()) && array.Length == 3 && teamInfo != null && teamInfo.TeamStatus == 1)
				{
					dictionary["parentFolderName"] = teamInfo.TeamName;
				}
				else
				{
					dictionary["parentFolderName"] = folder2.FolderName;
				}
			}
			else
			{
				dictionary["parentFolderName"] = "";
			}
			dictionary["size"] = folder.Size;
			dictionary["alertSize"] = folder.AlertSize;
			dictionary["forbiddenFileExtensions"] = folder.ForbiddenFileExtensions;
			dictionary["maxFolderSize"] = folder.MaxFolderSize;
			dictionary["maxFileSize"] = folder.MaxFileSize;
			dictionary["createTime"] = folder.CreateTime;
			dictionary["creatorId"] = folder.CreatorId;
			dictionary["creatorName"] = folder.CreatorName;
			dictionary["editorId"] = folder.EditorId;
			dictionary["editorName"] = folder.EditorName;
			dictionary["code"] = folder.Code;
			dictionary["state"] = folder.State;
			dictionary["modifyTime"] = folder.ModifyTime;
			dictionary["securityLevel"] = folder.SecurityLevel;
			dictionary["childFolderCount"] = folder.ChildFolderCount;
			dictionary["childFileCount"] = folder.ChildFileCount;
			dictionary["path"] = folder.Path;
			dictionary["folderType"] = folder.FolderType;
			dictionary["needDownloadDesc"] = folder.NeedDownloadDesc;
			dictionary["parentFolderId"] = folder.ParentFolderId;
			WebsiteUtility.Instance.DocumentManagement.GetFolderById(folder.Id, out var folder3);
			WebsiteUtility.Instance.EDoc2FolderManagement.GetFolderNamePath(folder3.FolderPath, out var namePath);
			dictionary["namePath"] = namePath;
			dictionary["remark"] = folder.Remark;
			dictionary["permission"] = folder.Permission;
			dictionary["uploadType"] = folder.UploadType;
			dictionary["isfavorite"] = folder.isfavorite;
			bool value = true;
			WebsiteUtility.Instance.TeamManagement.GetCurrentUserType(GetTokenByCondition(), ref value);
			dictionary["isCurrentTeamUserOutside"] = value;
			return dictionary;
		}

		private (string forbiddenFileExtensions, int forbiddenFileExtensionsFlag) GetForbiddenFileExtensions(IEDoc2Folder folder, out bool inherits)
		{
			inherits = false;
			if (folder == null || folder.FolderId < 1)
			{
				return ("", 0);
			}
			string text = folder.FolderForbiddenFileExtensions;
			int num = folder.FolderExtensionVerifyType;
			if (string.IsNullOrEmpty(text))
			{
				string folderPath = folder.FolderPath;
				string[] array = folderPath.Remove(folderPath.LastIndexOf(folder.FolderId.ToString()), folder.FolderId.ToString().Length).Split(new char[1] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
				if (array.Length != 0)
				{
					int[] array2 = Array.ConvertAll(array, int.Parse);
					for (int num2 = array2.Length - 1; num2 >= 0; num2--)
					{
						WebsiteUtility.Instance.DocumentManagement.GetFolderById(array2[num2], out var folder2);
						if (!string.IsNullOrEmpty(folder2.FolderForbiddenFileExtensions))
						{
							inherits = true;
							text = folder2.FolderForbiddenFileExtensions;
							num = folder2.FolderExtensionVerifyType;
							break;
						}
					}
				}
			}
			return (text, num);
		}

		protected Dictionary<string, object> GetFileDictSimple(IEDoc2File file)
		{
			if (file == null || file.FileId < 1)
			{
				return null;
			}
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			dictionary = new Dictionary<string, object>();
			dictionary["type"] = 2;
			dictionary["id"] = file.FileId;
			dictionary["name"] = file.FileName;
			if (file.FileCurVerId == 0)
			{
				dictionary["size"] = file.FileLastSize;
			}
			else
			{
				dictionary["size"] = file.FileCurSize;
			}
			dictionary["code"] = file.FileCurCode;
			dictionary["curVerId"] = file.FileCurVerId;
			dictionary["curVerNumStr"] = file.FileCurVerNumStr;
			dictionary["modifyTime"] = file.FileModifyTime;
			dictionary["fileType"] = file.FileType;
			dictionary["fileRemark"] = file.FileRemark;
			WebsiteUtility.Instance.EDoc2FileManagement.GetFileNamePath(file.FilePath, out var namePath);
			dictionary["namepath"] = namePath;
			WebsiteUtility.Instance.EDoc2FileManagement.GetFileMetaType(file.FileCurVerId, file.FileId, out var metaTypeId, out var metaTypeName);
			dictionary["metaTypeId"] = metaTypeId;
			dictionary["metaTypeName"] = metaTypeName;
			WebsiteUtility.Instance.EDoc2FileManagement.CalculatePermission(GetTokenByCondition(), file.FileId, out var nRes);
			dictionary["permission"] = nRes;
			dictionary["isDeleted"] = file.IsDeleted;
			dictionary["effectiveTime"] = file.FileEffectiveTime;
			dictionary["expirationTime"] = file.FileExpirationTime;
			dictionary["levelId"] = file.SecurityLevelId;
			if (file.FileType == 32)
			{
				Dictionary<string, object> shortCut = new Dictionary<string, object>();
				WebsiteUtility.Instance.DocumentManagement.GetShortcut(file.FileId, out shortCut);
				Dictionary<string, object> dictionary2 = shortCut["shortcut"] as Dictionary<string, object>;
				if (dictionary2 != null)
				{
					int result = -1;
					int result2 = 2;
					int.TryParse(dictionary2["entryId"].ToString(), out result);
					int.TryParse(dictionary2["entryType"].ToString(), out result2);
					if (result2 == 2)
					{
						IEDoc2File file2 = null;
						WebsiteUtility.Instance.DocumentManagement.GetFileById(result, out file2);
						if (file2 == null)
						{
							dictionary2["isDelete"] = true;
						}
						else
						{
							dictionary2["isDelete"] = false;
						}
					}
					else
					{
						IEDoc2Folder folder = null;
						WebsiteUtility.Instance.DocumentManagement.GetFolderById(result, out folder);
						if (folder == null || folder.FolderId < 1)
						{
							dictionary2["isDelete"] = true;
						}
						else
						{
							dictionary2["isDelete"] = false;
						}
					}
				}
				dictionary["shortcut"] = dictionary2;
			}
			return dictionary;
		}

		protected void GetShortCut(Dictionary<string, object> result)
		{
			if (!int.TryParse(Context.Request.Form["fileId"], out var result2))
			{
				return;
			}
			WebsiteUtility.Instance.DocumentManagement.GetShortcut(result2, out var shortCut);
			result["shortCut"] = shortCut;
		}

		protected Dictionary<string, object> GetFileDict(IEDoc2File file, string token)
		{
			if (file == null || file.FileId < 1)
			{
				return null;
			}
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			dictionary = new Dictionary<string, object>();
			dictionary["type"] = 2;
			dictionary["id"] = file.FileId;
			dictionary["name"] = file.FileName;
			if (file.FileCurVerId == 0)
			{
				dictionary["size"] = file.FileLastSize;
			}
			else
			{
				dictionary["size"] = file.FileCurSize;
			}
			dictionary["code"] = file.FileCurCode;
			dictionary["modifyTime"] = file.FileModifyTime;
			dictionary["editorId"] = file.FileModifyOperator;
			dictionary["editorName"] = file.FileModifyOperatorName;
			dictionary["createTime"] = file.FileCreateTime;
			int fileCreateOperator = file.FileCreateOperator;
			dictionary["creatorId"] = fileCreateOperator;
			dictionary["creatorName"] = file.FileCreateOperatorName;
			dictionary["currentOperator"] = file.FileCurrentOperatorName;
			dictionary["currentOperatorId"] = file.FileCurrentOperatorId;
			dictionary["curVerId"] = file.FileCurVerId;
			dictionary["lastVerId"] = file.FileLastVerId;
			dictionary["curVerNumStr"] = file.FileCurVerNumStr;
			dictionary["lastVerNumStr"] = file.FileLastVerNumStr;
			dictionary["state"] = file.FileState;
			dictionary["remark"] = file.FileRemark;
			dictionary["parentFolderId"] = file.ParentFolderId;
			dictionary["path"] = file.FilePath;
			WebsiteUtility.Instance.EDoc2FileManagement.GetFileNamePath(file.FilePath, out var namePath);
			dictionary["namePath"] = namePath;
			dictionary["incId"] = file.IncId;
			dictionary["checkOutTime"] = file.FileArchiveTime;
			WebsiteUtility.Instance.EDoc2FileManagement.CalculatePermission(token, file.FileId, out var nRes);
			if (nRes == 0)
			{
				nRes = 1;
			}
			dictionary["permission"] = nRes;
			dictionary["fileType"] = file.FileType;
			dictionary["isDeleted"] = file.IsDeleted;
			dictionary["securityLevelId"] = file.SecurityLevelId;
			if (file.SecurityLevelId > 0)
			{
				WebsiteUtility.Instance.DocumentManagement.GetSecLevelById("", file.SecurityLevelId, out var secLevel);
				dictionary["securityLevelName"] = secLevel.SecLevelName;
				dictionary["secLevelDegree"] = secLevel.SecLevelDegree;
			}
			else
			{
				dictionary["securityLevelName"] = "";
				dictionary["secLevelDegree"] = -1;
			}
			if (file.FileEffectiveTime.HasValue)
			{
				dictionary["effectiveTime"] = file.FileEffectiveTime.Value;
			}
			else
			{
				dictionary["effectiveTime"] = DateTime.MinValue.Date;
			}
			if (file.FileExpirationTime.HasValue)
			{
				dictionary["expirationTime"] = file.FileExpirationTime.Value;
			}
			else
			{
				dictionary["expirationTime"] = DateTime.MinValue.Date;
			}
			dictionary["isfavorite"] = WebsiteUtility.Instance.SystemManagement.ExistFavor(GetTokenByCondition(), file.FileId.ToString());
			dictionary["FileCipherText"] = file.FileCipherText;
			dictionary["isCodeRules"] = false;
			dictionary["extName"] = (string.IsNullOrEmpty(file.FileExtName) ? file.FileLastVerExtName : file.FileExtName);
			if (!string.IsNullOrEmpty(PageHelper.GetRequestValue("fileId")))
			{
				int num = Convert.ToInt32(PageHelper.GetRequestValue("fileId"));
				bool value = false;
				WebsiteUtility.Instance.EDoc2FileManagement.CalculatePermission(WebsiteUtility.CurrentUserToken, num, out var nRes2);
				value = (nRes2 & 0x40000) > 0;
				dictionary["isViewDraft"] = value;
			}
			return dictionary;
		}
	}
}
