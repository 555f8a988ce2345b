using System;
using System.Collections.Generic;
using System.Linq;

namespace MelvoZa.Website.WebControls
{
	/// <summary>
	/// 文档系统WEB端AJax服务类
	/// </summary>
	public partial class WebClient : RichClientControl
	{
		#region 编辑文件夹（接口形式）
		/// <summary>
		/// 设置文件夹的基本属性
		/// </summary>
		/// <param name="result">返回结果数据字典</param>
		protected void FolderBasicSet(Dictionary<string, object> result)
		{
			try
			{
				int folderId = Convert.ToInt32((string)Context.Request.Form["folderId"]);
				string folderName = (string)Context.Request.Form["folderName"];
				long maxFolderSize = Convert.ToInt64((string)Context.Request.Form["maxFolderSize"]);
				long alertSize = Convert.ToInt64((string)Context.Request.Form["alertSize"]);
				long MaxFileSize = Convert.ToInt64((string)Context.Request.Form["maxFileSize"]);
				int ExtensionVerifyType = PageHelper.GetFormValue("folderExtensionVerifyType", 0);
				string forbiddenFileExtensions = (string)Context.Request.Form["forbiddenFileExtensions"];
				string remark = null;
				int accessLimit = 0;//0383296: 取消文件夹允许访问密级时限的配置项
				string folderCode = (string)Context.Request.Form["folderCode"];
				int securityLevelId = Convert.ToInt32((string)Context.Request.Form["securityLevelId"]);
				string isArcFolder = (string)Context.Request.Form["isArcFolder"];//0428098: 文档管理, 归档支持
				if (!String.IsNullOrEmpty(isArcFolder))
				{
					Convert.ToBoolean(isArcFolder);
				}
				MelvoZa.Document.IEDoc2Folder folderInfo = null;
				int res = WebsiteUtility.Instance.DocumentManagement.GetFolderById(GetTokenByCondition(), folderId, out folderInfo);
				if (res == 0)
				{
					securityLevelId = folderInfo.SecurityLevelId;
					res = WebsiteUtility.Instance.DocumentManagement.UpdateFolderInfo(GetTokenByCondition(), folderId, folderName, folderCode,
						remark, maxFolderSize, MaxFileSize, alertSize, forbiddenFileExtensions,
						accessLimit, securityLevelId, ExtensionVerifyType);
					if (res != 0)
					{
						result["result"] = res;
						return;
					}
				}

				if (Convert.ToBoolean((string)Context.Request.Form["enabledFolderDownloadDesc"]))
				{
					res = WebsiteUtility.Instance.DocumentManagement.SetFolderCfg(GetTokenByCondition(), folderId, 1, Convert.ToString(true));
				}
				else 
				{
					res = WebsiteUtility.Instance.DocumentManagement.DeleteFoderCfgById(GetTokenByCondition(), folderId, 2);
				}

				bool repeatedFileNameForbidden = false;
				bool.TryParse((string)Context.Request.Form["repeatedFileNameForbidden"], out repeatedFileNameForbidden);
				res = WebsiteUtility.Instance.DocumentManagement.SetRepeatedFileNameForbidden(GetTokenByCondition(), folderId, repeatedFileNameForbidden);

				//0464268: 文件上传是个性化设置的类型支持
				res = WebsiteUtility.Instance.DocumentManagement.SetFolderUploadType(GetTokenByCondition(), folderId, Convert.ToInt32((string)Context.Request.Form["uploadType"]));

				result["result"] = res;
			}
			catch (Exception)
			{
				result["result"] = 1;
			}
		}
		#endregion
		#region	知识地图 目录 节点
		/// <summary>
		/// 获取知识节点节点
		/// </summary>
		/// <param name="result">返回结果数据字典</param>
		protected void GetMapChildNodes(Dictionary<string, object> result)
		{
			int mnParentId = Convert.ToInt32((string)(Context.Request.Form["mnParentId"]));
			int mnPermission = Convert.ToInt32((string)(Context.Request.Form["mnPermission"]));
			List<MelvoZa.KnowledgeMap.IMapNodeEntity> list;

			int res = WebsiteUtility.Instance.SystemManagement.GetMapChildNodes(
				GetTokenByCondition(),
				mnParentId,
				mnPermission,
                out list);

			result["result"] = res;
			result["mapNodes"] = list;
		}

		/// <summary>
		/// 获取知识文件夹内容
		/// </summary>
		/// <param name="result">返回结果数据字典</param>
		public void GetMapFolders(Dictionary<string, object> result)
		{
			int nodeId;
			if (!int.TryParse((string)Context.Request.Form["mnId"], out nodeId))
			{
				return;
			}
			
			int viewId;
			if (!int.TryParse((string)Context.Request.Form["docViewId"], out viewId))
			{
				return;
			}

			string argsXml = (string)Context.Request.Form["argsXml"];
			if (argsXml == null) argsXml = string.Empty;

			string[] ids = ((string)Context.Request.Form["folderIds"]).Split(',');
			int[] folderIds = new int[ids.Length];
			for (int i = 0; i < ids.Length; i++)
			{
				folderIds[i] = Convert.ToInt32(ids[i]);
			}

			//文件夹
			MelvoZa.Document.IDocListInfo docInfo;
			WebsiteUtility.Instance.DocumentManagement.GetMapFolders(GetTokenByCondition(), folderIds, viewId,argsXml, out docInfo);
			result["docListInfo"] = docInfo;

			List<MelvoZa.Document.DocView.DocViewInfo> docViewInfoList;
			WebsiteUtility.Instance.DocumentManagement.GetFavoriteDocViewList(GetTokenByCondition(), 256, nodeId, out docViewInfoList);
			result["docViewInfoList"] = docViewInfoList;
		}

		/// <summary>
		/// 获取知识文件内容
		/// </summary>
		/// <param name="result">返回结果数据字典</param>
		public void GetMapFiles(Dictionary<string, object> result)
		{
			int nodeId;
			if (!int.TryParse((string)Context.Request.Form["mnId"], out nodeId))
			{
				return;
			}

			int viewId;
			if (!int.TryParse((string)Context.Request.Form["docViewId"], out viewId))
			{
				return;
			}
			string argsXml = (string)Context.Request.Form["argsXml"];
			if (argsXml == null) argsXml = string.Empty;

			string[] ids = ((string)Context.Request.Form["fileIds"]).Split(',');
			int[] fileIds = new int[ids.Length];
			for (int i = 0; i < ids.Length; i++)
			{
				fileIds[i] = Convert.ToInt32(ids[i]);
			}

			//文件
			MelvoZa.Document.IDocListInfo docInfo;
			WebsiteUtility.Instance.DocumentManagement.GetMapFiles(GetTokenByCondition(), fileIds, viewId, argsXml , out docInfo);
			result["docListInfo"] = docInfo;

			List<MelvoZa.Document.DocView.DocViewInfo> docViewInfoList;
			WebsiteUtility.Instance.DocumentManagement.GetFavoriteDocViewList(GetTokenByCondition(), 256, nodeId, out docViewInfoList);
			result["docViewInfoList"] = docViewInfoList;
		}

		/// <summary>
		/// 添加知识地图节点
		/// </summary>
		/// <param name="result">返回结果数据字典</param>
		protected void AddMapNode(Dictionary<string, object> result)
		{
			string mnName = (string)(Context.Request.Form["mnName"]);
			string mnData = (string)(Context.Request.Form["mnData"]);
			int mnParentId = Convert.ToInt32((string)(Context.Request.Form["mnParentId"]));
			int mnType = Convert.ToInt32((string)(Context.Request.Form["mnType"]));

			int mnId;

			int res = WebsiteUtility.Instance.SystemManagement.AddMapNode(
				GetTokenByCondition(),
				mnName,
				mnData,
				mnType,
				mnParentId,
				out mnId);

			result["result"] = res;
			result["mnData"] = mnData;
			result["mnName"] = mnName;
			result["mnType"] = mnType;
			result["mnParentId"] = mnParentId;
			result["mnId"] = mnId;
		}

		/// <summary>
		/// 删除知识地图节点
		/// </summary>
		/// <param name="result">返回结果数据字典</param>
		protected void DeleteMapNode(Dictionary<string, object> result)
		{
			int mnId = Convert.ToInt32((string)(Context.Request.Form["mnId"]));

			int res = WebsiteUtility.Instance.SystemManagement.DeleteMapNode(
				GetTokenByCondition(),
				mnId);

			result["result"] = res;
		}

		/// <summary>
		/// 更改知识地图节点知识点
		/// </summary>
		/// <param name="result">返回结果数据字典</param>
		protected void ChangeMapNode(Dictionary<string, object> result)
		{
			string mnName = (string)(Context.Request.Form["mnName"]);
			string mnData = (string)(Context.Request.Form["mnData"]);
			int mnType = Convert.ToInt32((string)(Context.Request.Form["mnType"]));
			int mnParentId = Convert.ToInt32((string)(Context.Request.Form["mnParentId"]));
			int mnId = Convert.ToInt32((string)(Context.Request.Form["mnId"]));

			int res = WebsiteUtility.Instance.SystemManagement.ChangeMapNode(
				GetTokenByCondition(),
				mnName,
				mnData,
				mnType,
				mnParentId,
				mnId);

			result["result"] = res;
			result["mnData"] = mnData;
			result["mnName"] = mnName;
			result["mnType"] = mnType;
			result["mnParentId"] = mnParentId;
			result["mnId"] = mnId;

		}
		#endregion
		#region	收藏节点

		/// <summary>
		/// 获取收藏节点下的内容
		/// </summary>
		/// <param name="result">返回结果数据字典</param>
		protected void GetFavoritesByParentId(Dictionary<string, object> result)
		{
			int mnParentId = Convert.ToInt32((string)(Context.Request.Form["mnParentId"]));
			int mnPermission = Convert.ToInt32((string)(Context.Request.Form["mnPermission"]));
			int viewId;
			if (!int.TryParse((string)Context.Request.Form["docViewId"], out viewId))
			{
				return;
			}
			string argsXml = (string)Context.Request.Form["argsXml"];
			if (argsXml == null) argsXml = string.Empty;
			MelvoZa.Document.IDocListInfo docInfo = null;
			int res = WebsiteUtility.Instance.DocumentManagement.GetMapFavors(
				GetTokenByCondition(),
				mnParentId,
				mnPermission,
				viewId,
				argsXml,
				out docInfo);

			int userId = WebsiteUtility.Instance.EDoc2Managers.SignedInUserManager.GetSignedInUserId(GetTokenByCondition());

			List<MelvoZa.Document.DocView.DocViewInfo> docViewInfoList;
			res = WebsiteUtility.Instance.DocumentManagement.GetFavoriteDocViewList(GetTokenByCondition(), 256, mnParentId, out docViewInfoList);
			result["docViewInfoList"] = docViewInfoList;

			if (docInfo.FilesInfo != null)
			{
				foreach (Dictionary<string, object> item in docInfo.FilesInfo)
				{
					string namePath;
					WebsiteUtility.Instance.EDoc2FileManagement.GetFileNamePath(item["path"].ToString(), out namePath);
					item["namePath"] = namePath;
				}
			}

			if (docInfo.FoldersInfo != null)
			{
				foreach (Dictionary<string, object> item in docInfo.FoldersInfo)
				{
					if (item["name"].ToString() == "PublicRoot")
					{
						item["name"] = WebsiteUtility.GetCompanyName();
					}

					string namePath;
					WebsiteUtility.Instance.EDoc2FileManagement.GetFileNamePath(item["path"].ToString(), out namePath);
					item["namePath"] = namePath;
					MelvoZa.Document.IEDoc2Folder folder;
					res = WebsiteUtility.Instance.DocumentManagement.GetFolderById(GetTokenByCondition(), (int)item["id"], out folder);
					item["thisFolder"] = GetFolderDict(folder, GetTokenByCondition());
				}
			}

			result["result"] = res;
			result["docListInfo"] = docInfo;

		}

		/// <summary>
		/// 获取收藏节点的数据字典
		/// 无法获取的节点被跳过
		/// </summary>
		/// <param name="favorList"></param>
		/// <returns></returns>
		private List<Dictionary<string, object>> GetFavorDict(List<MelvoZa.Favor.IFavoriteEntity> favorList)
		{
			List<Dictionary<string, object>> dictlist = new List<Dictionary<string, object>>();
			Dictionary<string, object> dict = null;
			favorList.ForEach(p =>
			{
				int entryId = int.Parse(p.FvData);
				if (p.FvType == 1)
				{
					MelvoZa.Document.IEDoc2Folder folder;
					int res = WebsiteUtility.Instance.DocumentManagement.GetFolderById(GetTokenByCondition(), entryId, out folder);
					if (res != 0 || folder.FolderType == 4 || folder.FolderType == 8)
					{
						return;
					}
					dict = GetFolderDict(folder, GetTokenByCondition());
					
				}
				else
				{
					MelvoZa.Document.IEDoc2File file;
					int res = WebsiteUtility.Instance.DocumentManagement.GetFileById(GetTokenByCondition(), entryId, out file);
					if (res != 0)
					{
						return;
					}
					dict = GetFileDict(file, GetTokenByCondition());
				}

				dict["favorId"] = p.FvId;
				dict["shareName"] = dict["name"];
				dict["entrySize"] = dict["size"];
				dict["creator"] = dict["creatorName"];
				dict["createTime"] = dict["createTime"];
				dict["entryId"] = dict["id"];
				dict["entryType"] = dict["type"];
				dict["parenFolderId"] = dict["parentFolderId"];
				dictlist.Add(dict);
			});
			return dictlist;
		}

		/// <summary>
		/// 通过收藏值ID获取收藏值
		/// </summary>
		/// <param name="result"></param>
		private void GetFavoriteByFvId(Dictionary<string, object> result)
		{
			try
			{
				int fvId;
				int res = -1;
				if (!int.TryParse((string)Context.Request.Form["fvId"], out fvId))
				{
					return;
				}

				MelvoZa.Favor.IFavoriteEntity favorite;
				res = WebsiteUtility.Instance.SystemManagement.GetFavoriteById(GetTokenByCondition(), fvId, out favorite);
				if (res == 0)
				{
					result["result"] = res;
					result["fsId"] = favorite.FsId;
					result["fvData"] = favorite.FvData;
					result["fvId"] = favorite.FvId;
					result["fvName"] = favorite.FvName;
					result["fvType"] = favorite.FvType;
					result["fvmPermission"] = favorite.FvmPermission;
				}
			}
			catch (Exception ex)
			{
				MelvoZa.Package.Log.LogManager.Error("", ex.ToString(), null);
			}

		}

		/// <summary>
		/// 检查保存的文件或目录是否在当前分类下
		/// </summary>
		/// <param name="result"></param>
		/// <returns></returns>
		private void CheckFileOrFolderInFvClassify(Dictionary<string, object> result)
		{
			try
			{
				int mnParentId;
				int res = -1;
				string fvIdStr = (string)Context.Request.Form["fvId"];
				string currentFsName = (string)Context.Request.Form["fsName"];
				if (!int.TryParse(fvIdStr, out mnParentId))
				{
					return;
				}

				MelvoZa.Favor.IFavoriteEntity favorite;
				res = WebsiteUtility.Instance.SystemManagement.GetFavoriteById(GetTokenByCondition(), mnParentId, out favorite);
				if (res == 0)
				{
					MelvoZa.Favor.IFavoriteClassifyEntity favorClass;
					res = WebsiteUtility.Instance.SystemManagement.GetFavoriteClassifyById(
						GetTokenByCondition(), favorite.FsId, out favorClass);

					if (favorClass != null && !string.IsNullOrEmpty(currentFsName))
					{
						result["isExist"] = favorClass.FsName.Equals(currentFsName);
					}
				}
				result["result"] = res;
			}
			catch (Exception ex)
			{
				MelvoZa.Package.Log.LogManager.Error("", ex.ToString(), null);
			}

		}
		#endregion

		#region	知识地图节点权限的操作
		/// <summary>
		/// 获取知识地图的权限
		/// </summary>
		/// <param name="result">返回结果数据字典</param>
		public void GetMapNodeMemberByMnId(Dictionary<string, object> result)
		{
			int mnId;
			if (!int.TryParse((string)Context.Request.Form["mnId"], out mnId)) return;
			List<MelvoZa.KnowledgeMap.IMapNodeMemberEntity> list;

			int res = WebsiteUtility.Instance.SystemManagement.GetMapNodeMemberByMnId(
				GetTokenByCondition(),
				mnId,
                out list);
			
			result["result"] = res;
			result["mapNodeMembers"] = list;
		}

		/// <summary>
		/// 知识地图保存权限
		/// </summary>
		/// <param name="result">返回结果数据字典</param>
		protected void SaveMapNodeMember(Dictionary<string, object> result)
		{
			string mnIds = (string)Context.Request.Form["mnIds"];
			string mnmIds = (string)Context.Request.Form["mnmIds"];
			string mnmMemberIds = (string)Context.Request.Form["mnmMemberIds"];
			string mnmMemberTypes = (string)Context.Request.Form["mnmMemberTypes"];
			string mnmPermissions = (string)Context.Request.Form["mnmPermissions"];

			string[] strmnIds = mnIds.Split(',');
			string[] strmnmIds = mnmIds.Split(',');
			string[] strmnmMemberIds = mnmMemberIds.Split(',');
			string[] strmnmMemberTypes = mnmMemberTypes.Split(',');
			string[] strmnmPermissions = mnmPermissions.Split(',');

			int res = 0;

			for (int i = 1; i < strmnmIds.Length; i++)
			{
				//新增
				if (strmnmIds[i] == "0")
				{
					int mnId;
					int mnmMemberId;
					int mnmMemberType;
					int mnmPermission;

					int.TryParse(strmnIds[i], out mnId);
					int.TryParse(strmnmMemberIds[i], out mnmMemberId);
					int.TryParse(strmnmMemberTypes[i], out mnmMemberType);
					int.TryParse(strmnmPermissions[i], out mnmPermission);

					res += WebsiteUtility.Instance.SystemManagement.AddMapNodeMember(
						GetTokenByCondition(),
						mnId,
						mnmMemberId,
						mnmMemberType,
						mnmPermission);
				}
				else//更改
				{
					int mnmId;
					int mnId;
					int mnmMemberId;
					int mnmMemberType;
					int mnmPermission;

					int.TryParse(strmnmIds[i], out mnmId);
					int.TryParse(strmnIds[i], out mnId);
					int.TryParse(strmnmMemberIds[i], out mnmMemberId);
					int.TryParse(strmnmMemberTypes[i], out mnmMemberType);
					int.TryParse(strmnmPermissions[i], out mnmPermission);

					res += WebsiteUtility.Instance.SystemManagement.ChangeMapNodeMember(
						GetTokenByCondition(),
						mnId,
						mnmMemberId,
						mnmMemberType,
						mnmPermission,
						mnmId);
				}
			}

			result["result"] = res;
		}

		/// <summary>
		/// 知识地图分派
		/// </summary>
		/// <param name="result">返回结果数据字典</param>
		protected void AssignKMapNode(Dictionary<string, object> result)
		{
			int res = 0;

			int AssignedUID = PageHelper.GetFormValue("AssignedUID", 0);//已分派人
			int AssignUID = PageHelper.GetFormValue("AssignUID", 0);//分派人
			if (AssignedUID != 0 && AssignUID != 0)
			{
				res = WebsiteUtility.Instance.SystemManagement.AssignKMapNode(GetTokenByCondition(), AssignedUID, AssignUID);
			}

			result["result"] = res;
		}

		/// <summary>
		/// 删除节点权限
		/// </summary>
		/// <param name="result">返回结果数据字典</param>
		protected void DeleteMapNodeMember(Dictionary<string, object> result)
		{
			string[] strmnmIds = ((string)Context.Request.Form["mnmIds"]).Split(',');

			int res = 0;

			for (int i = 1; i < strmnmIds.Length; i++)
			{
				int mnmId;
				int.TryParse(strmnmIds[i], out mnmId);
				res += WebsiteUtility.Instance.SystemManagement.DeleteMapNodeMember(
					GetTokenByCondition(),
					mnmId);
			}

			result["result"] = res;
		}
		#endregion

		#region 附件的操作
		/// <summary>
		/// 获得附件根目录ID
		/// </summary>
		/// <param name="result"></param>
		protected void GetAttachRootId(Dictionary<string, object> result)
		{
			int attachRootId = -1;
			int res = WebsiteUtility.Instance.DocumentManagement.GetAttachRootId(out attachRootId);
			result["result"] = res;
			result["attachRootId"] = attachRootId;
		}

		/// <summary>
		/// 获取附件文件列表
		/// </summary>
		/// <param name="result"></param>
		protected void GetAttachFile(Dictionary<string, object> result)
		{
			int fileId = Convert.ToInt32((string)Context.Request.Form["fileId"]);
			int currentPage = Convert.ToInt32((string)Context.Request.Form["currentPage"]);
			int pageSize = Convert.ToInt32((string)Context.Request.Form["pageSize"]);

			MelvoZa.Document.IEDoc2File file = null;
			int res = WebsiteUtility.Instance.DocumentManagement.GetFileById(GetTokenByCondition(), fileId, out file);
			if (file != null && file.FileId > 0)
			{
				int fileAttachsPermission = 0;
				int permission = 0;
				WebsiteUtility.Instance.DocumentManagement.CalculateFileAttachsPerm(GetTokenByCondition(), fileId, ref fileAttachsPermission);
				WebsiteUtility.Instance.EDoc2FileManagement.CalculatePermission(GetTokenByCondition(), fileId, out permission);
				List<Dictionary<string, object>> attachFile = new List<Dictionary<string, object>>();

				if (fileAttachsPermission != 0)
				{
					List<MelvoZa.Document.IEDoc2FileAttach> fileAttach = new List<MelvoZa.Document.IEDoc2FileAttach>();
					List<MelvoZa.Document.IEDoc2FileAttach> fileAttachByQc;
					res = WebsiteUtility.Instance.EDoc2FileManagement.GetAllFileAttachDataEntityList(fileId, out fileAttachByQc);
					if (fileAttachByQc != null)
					{
						int start = (currentPage - 1) * pageSize;
						int end;

						fileAttachByQc = fileAttachByQc.OrderByDescending(f => f.Edoc2File.FileCreateTime).ToList();
						if (fileAttachByQc.Count > pageSize && (start + pageSize) < fileAttachByQc.Count)
						{
							end = pageSize;
						}
						else
						{
							end = fileAttachByQc.Count - start;
						}
						fileAttach.AddRange(fileAttachByQc.Skip(start).Take(end));

						result["totalCount"] = fileAttachByQc.Count;
						result["totalPages"] = fileAttachByQc.Count % pageSize == 0 ? fileAttachByQc.Count / pageSize : fileAttachByQc.Count / pageSize + 1;
						result["currentPage"] = currentPage;
					}
					else
					{
						result["totalCount"] = 0;
						result["totalPages"] = 0;
						result["currentPage"] = currentPage;
					}

					if (res == 0 && fileAttach.Count > 0)
					{
						foreach (MelvoZa.Document.IEDoc2FileAttach item in fileAttach)
						{
							Dictionary<string, object> attch = GetFileDict(item.Edoc2File, GetTokenByCondition());
							attch["attachType"] = item.AttachType;
							attch["AttachTypeZhcn"] = item.AttachTypeZhcn;
							attch["AttachTypeZhtw"] = item.AttachTypeZhtw;
							attch["AttachTypeEn"] = item.AttachTypeEn;
							attch["AttachTypeJa"] = item.AttachTypeJa;
							attachFile.Add(attch);
						}
					}
				}
				//当前权限
				result["permission"] = permission;
				result["attachFile"] = attachFile;
				result["fileAttachsPermission"] = fileAttachsPermission;
				//是否是附件区的文件
				int attachrootId = 0;
				WebsiteUtility.Instance.DocumentManagement.GetAttachRootId(out attachrootId);
				if (file.ParentFolderId == attachrootId)
				{
					result["isAttach"] = "true";
				}

				else
				{
					result["isAttach"] = "false";
				}
			}
			result["result"] = res;
		}

		/// <summary>
		/// 创建一个附件
		/// </summary>
		/// <param name="result"></param>
		protected void CreateAttachFile(Dictionary<string, object> result)
		{
			int fileId = Convert.ToInt32((string)Context.Request.Form["fileId"]);
			int attachFileId = Convert.ToInt32((string)Context.Request.Form["attachFileId"]);
			int attachType = Convert.ToInt32((string)Context.Request.Form["attachType"]);

			MelvoZa.Document.IEDoc2File file = null;
			int res = WebsiteUtility.Instance.DocumentManagement.GetFileById(GetTokenByCondition(), fileId, out file);
			if (file != null && file.FileId > 0)
			{
				res = WebsiteUtility.Instance.EDoc2FileManagement.CreateFileAttach(GetTokenByCondition(), attachFileId, attachType, fileId);
			}

			result["result"] = res;

		}

		/// <summary>
		/// 更新附件关联的文件
		/// </summary>
		/// <param name="result"></param>
		protected void UpdateAttachByFileId(Dictionary<string, object> result)
		{
			string attachFileId = (string)Context.Request.Form["attachFileId"];
			string AttachTypeZhcn = (string)Context.Request.Form["AttachTypeZhcn"];
			string AttachTypeZhtw = (string)Context.Request.Form["AttachTypeZhtw"];
			string AttachTypeEn = (string)Context.Request.Form["AttachTypeEn"];
			string AttachTypeJa = (string)Context.Request.Form["AttachTypeJa"];
			int res = WebsiteUtility.Instance.EDoc2FileManagement.UpdateAttachByFileId(attachFileId, AttachTypeZhcn, AttachTypeZhtw, AttachTypeEn, AttachTypeJa);
			result["result"] = res;
		}

		/// <summary>
		/// 创建多个附件
		/// </summary>
		/// <param name="result"></param>
		protected void CreateAttachFiles(Dictionary<string, object> result)
		{
			int fileId = Convert.ToInt32((string)Context.Request.Form["fileId"]);
			string attachFile = (string)Context.Request.Form["attachFile"];
			System.Collections.Hashtable attachs = new System.Collections.Hashtable();

			MelvoZa.Document.IEDoc2File file = null;
			int res = WebsiteUtility.Instance.DocumentManagement.GetFileById(GetTokenByCondition(), fileId, out file);
			if (file != null && file.FileId > 0)
			{
				string[] attachFiles = attachFile.Split(';');
				for (int i = 0; i < attachFiles.Length; i++)
				{
					if (attachFiles[i] == "")
						continue;
					string[] attach = attachFiles[i].Split(',');
					attachs[attach[0]] = attach[1];
				}
				res = WebsiteUtility.Instance.EDoc2FileManagement.CreateFileAttachs(GetTokenByCondition(), fileId, attachs);
			}
			result["result"] = res;
		}

		/// <summary>
		/// 删除一个附件
		/// </summary>
		/// <param name="result"></param>
		protected void DeleteAttachFile(Dictionary<string, object> result)
		{
			int fileId = Convert.ToInt32((string)Context.Request.Form["fileId"]);
			int attachFileId = Convert.ToInt32((string)Context.Request.Form["attachFileId"]);
			MelvoZa.Document.IEDoc2File file = null;
			int res = WebsiteUtility.Instance.DocumentManagement.GetFileById(GetTokenByCondition(), fileId, out file);
			if (file != null && file.FileId > 0)
			{
				res = WebsiteUtility.Instance.EDoc2FileManagement.RemoveFileAttach(GetTokenByCondition(), attachFileId, fileId);
			}
			result["result"] = res;

		}
		#endregion
		#region 文档关联

		/// <summary>
		/// 根据被关联文件的id查引用的文件
		/// </summary>
		/// <param name="result">返回结果数据字典</param>
		protected void GetRelationFile(Dictionary<string, object> result)
		{
			int fileId = Convert.ToInt32((string)Context.Request.Form["fileId"]);
			int currentPage = Convert.ToInt32((string)Context.Request.Form["pageIndex"]);
			int pageSize = Convert.ToInt32((string)Context.Request.Form["pageSize"]);
			MelvoZa.Document.IEDoc2File file = null;
			int res = WebsiteUtility.Instance.DocumentManagement.GetFileById(GetTokenByCondition(), fileId, out file);
			if (file != null && file.FileId > 0)
			{
				int totalCount = 0;
				List<Dictionary<string, object>> relateFile = new List<Dictionary<string, object>>();
				List<MelvoZa.Document.IEDoc2RelateFileInfo> relateInfo = new List<MelvoZa.Document.IEDoc2RelateFileInfo>();
				res = GetRelatedFiles(file, GetTokenByCondition(), 0, 99999, out totalCount, out relateInfo);//分页获取

				//手动分页
				int start = (currentPage - 1) * pageSize;
				List<MelvoZa.Document.IEDoc2RelateFileInfo> currentInfo = relateInfo.Skip(start).Take(pageSize).ToList();

				if (res == 0)
				{
					int userId = WebsiteUtility.Instance.EDoc2Managers.SignedInUserManager.GetSignedInUserId(GetTokenByCondition());

					foreach (MelvoZa.Document.IEDoc2RelateFileInfo item in currentInfo)
					{
						int permission;
						WebsiteUtility.Instance.EDoc2FileManagement.CalculatePermission(userId, item.Edoc2File, out permission);
						Dictionary<string, object> relateFileinfo = GetFileDict(item.Edoc2File, GetTokenByCondition());
						relateFileinfo["relateMode"] = item.RelateMode;
						relateFileinfo["createTime"] = item.Edoc2File.FileCreateTime.ToString("yyyy-MM-dd HH:mm:ss");
						relateFileinfo["ispreview"] = false;
						relateFileinfo["isdownload"] = false;
						relateFileinfo["isdeleteFile"] = false;

						if ((permission & 8) > 0)
						{
							relateFileinfo["ispreview"] = true;
						}
						if ((permission & 32) > 0)
						{
							relateFileinfo["isdownload"] = true;
						}
						if ((permission & 2048) > 0)
						{
							relateFileinfo["isdeleteFile"] = true;
						}

						relateFile.Add(relateFileinfo);
					}

					
				}

				result["relateFile"] = relateFile;
                result["endNum"] = relateInfo.Count;
			}
			result["result"] = res;
		}

		/// <summary>
		/// 根据被关联文件的id查引用的文件列表
		/// </summary>
		/// <param name="result">返回结果数据字典</param>
		protected void GetALlRelationFile(Dictionary<string, object> result)
		{
			int fileId = Convert.ToInt32((string)Context.Request.Form["fileId"]);
			int currentPage = Convert.ToInt32((string)Context.Request.Form["pageIndex"]);
			int pageSize = Convert.ToInt32((string)Context.Request.Form["pageSize"]);
			MelvoZa.Document.IEDoc2File file = null;
			int res = WebsiteUtility.Instance.DocumentManagement.GetFileById(GetTokenByCondition(), fileId, out file);
			if (file != null && file.FileId > 0)
			{
				int totalCount = 0;
				int totalCount2 = 0;

				List<Dictionary<string, object>> relateFile = new List<Dictionary<string, object>>();
				List<MelvoZa.Document.IEDoc2RelateFileInfo> relateInfo = new List<MelvoZa.Document.IEDoc2RelateFileInfo>();
				res = GetRelatedFiles(file, GetTokenByCondition(), 0, 99999, out totalCount, out relateInfo);//分页获取

				int startRelate = (currentPage - 1) * pageSize;
				List<MelvoZa.Document.IEDoc2RelateFileInfo> currentInfoRelate = relateInfo.Skip(startRelate).Take(pageSize).ToList();

				if (res == 0)
				{
					int userId = WebsiteUtility.Instance.EDoc2Managers.SignedInUserManager.GetSignedInUserId(GetTokenByCondition());
					int folderPermission;
					WebsiteUtility.Instance.EDoc2FolderManagement.CalculatePermission(GetTokenByCondition(), file.ParentFolderId, out folderPermission);

					foreach (MelvoZa.Document.IEDoc2RelateFileInfo item in currentInfoRelate)
					{
						int permission;
						WebsiteUtility.Instance.EDoc2FileManagement.CalculatePermission(GetTokenByCondition(), item.Edoc2File.FileId, out permission);
						Dictionary<string, object> relateFileinfo = GetFileDict(item.Edoc2File, GetTokenByCondition());
						relateFileinfo["relateMode"] = item.RelateMode;
						relateFileinfo["createTime"] = item.Edoc2File.FileCreateTime.ToString("yyyy-MM-dd HH:mm:ss");
						relateFileinfo["ispreview"] = false;
						relateFileinfo["isdownload"] = false;
						relateFileinfo["isdeleteFile"] = false;

						if ((permission & 8) > 0)
						{
							relateFileinfo["ispreview"] = true;
						}
						if ((permission & 32) > 0)
						{
							relateFileinfo["isdownload"] = true;
						}
						if ((permission & 2048) > 0 && (folderPermission & 2048) > 0)
						{
							relateFileinfo["isdeleteFile"] = true;
						}

						relateFile.Add(relateFileinfo);
					}

				}

				//被关联关系
				List<Dictionary<string, object>> relativeByFile = new List<Dictionary<string, object>>();
				List<MelvoZa.Document.IEDoc2RelateFileInfo> relativeByInfo = new List<MelvoZa.Document.IEDoc2RelateFileInfo>();
				res = WebsiteUtility.Instance.EDoc2FileManagement.GetByRelatedFiles(GetTokenByCondition(), 1,9999,fileId, out totalCount2, out relativeByInfo);

				int start = (currentPage - 1) * pageSize;
				List<MelvoZa.Document.IEDoc2RelateFileInfo> currentInfo = relativeByInfo.Skip(start).Take(pageSize).ToList();

				if (res == 0)
				{
					int userId = WebsiteUtility.Instance.EDoc2Managers.SignedInUserManager.GetSignedInUserId(GetTokenByCondition());

					foreach (MelvoZa.Document.IEDoc2RelateFileInfo item in currentInfo)
					{
						int permission;
						WebsiteUtility.Instance.EDoc2FileManagement.CalculatePermission(GetTokenByCondition(), item.Edoc2File.FileId, out permission);
						Dictionary<string, object> relateFileinfo = GetFileDict(item.Edoc2File, GetTokenByCondition());
						relateFileinfo["relateMode"] = item.RelateMode;
						relateFileinfo["createTime"] = item.Edoc2File.FileCreateTime.ToString("yyyy-MM-dd HH:mm:ss");
						relateFileinfo["ispreview"] = false;
						relateFileinfo["isdownload"] = false;
						relateFileinfo["isdeleteFile"] = false;

						if ((permission & 8) > 0)
						{
							relateFileinfo["ispreview"] = true;
						}
						if ((permission & 32) > 0)
						{
							relateFileinfo["isdownload"] = true;
						}
						if ((permission & 2048) > 0)
						{
							relateFileinfo["isdeleteFile"] = true;
						}

						relativeByFile.Add(relateFileinfo);
					}

				}

				result["relateFile"] = relateFile;
				result["relativeByFiles"] = relativeByFile;
                result["endNum"] = relateInfo.Count + relativeByInfo.Count;
			}
			result["result"] = res;
        }
        #endregion
    }
}
