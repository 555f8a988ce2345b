using MelvoZa;
using MelvoZa.Common;
using MelvoZa.Data;
using MelvoZa.Document;
using static MelvoZa.Document.DocView;
using MelvoZa.Dto;
using MelvoZa.Favor;
using MelvoZa.Form.Core;
using MelvoZa.Form.Data;
using MelvoZa.IAppService;
using MelvoZa.Message;
using MelvoZa.MetaData;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization.Json;

namespace MelvoZa.Website.WebControls
{
	public partial class WebClient : RichClientControl
	{
		/// <summary>
		/// 获取常用收藏夹
		/// </summary>
		protected void GetTopFavorites(Dictionary<string, object> result)
		{
			bool isFromLeft = PageHelper.GetFormValue("IsFromLeft", false);
			string sortField = PageHelper.GetFormValue("sortField", "basic:name");
			bool sortDesc = PageHelper.GetFormValue("sortDesc", false);
			int pageNumber = PageHelper.GetFormValue("pageNumber", 1);
			int pageSize = PageHelper.GetFormValue("pageSize", 10);
			List<Dictionary<string, object>> obj;
			int r = WebsiteUtility.Instance.SystemManagement.GetTopFavorites(GetTokenByCondition(), out obj);
			List<Dictionary<string, object>> mapsFav = obj;
			result["favTypeCount"] = mapsFav.Count();
			result["favTotalCount"] = obj.Count;
			if (!isFromLeft && sortField == "basic:name" && sortDesc)
			{
				result["mapNodes"] = mapsFav.OrderBy(x => x["sortType"]).ThenByDescending(x => x["fvName"]).Skip((pageNumber - 1) * pageSize).Take(pageSize);
			}
			else if (!isFromLeft && sortField == "basic:name" && !sortDesc)
			{
				result["mapNodes"] = mapsFav.OrderBy(x => x["sortType"]).ThenBy(x => x["fvName"]).Skip((pageNumber - 1) * pageSize).Take(pageSize);
			}
			else if (!isFromLeft)
			{
				switch (sortField)
				{
					case "basic:size":
						{
							sortField = "size";
							break;
						}
					case "basic:creator":
						{
							sortField = "creatorName";
							break;
						}
					case "basic:editor":
						{
							sortField = "editorName";
							break;
						}
					case "basic:modifyTime":
						{
							sortField = "modifyTime";
							break;
						}
					case "basic:version":
						{
							sortField = "lastVerNumStr";
							break;
						}
					case "basic:state":
						{
							sortField = "state";
							break;
						}
					case "basic:createTime":
						{
							sortField = "createTime";
							break;
						}
					case "basic:remark":
						{
							sortField = "remark";
							break;
						}
					case "basic:securityLevelName":
						{
							sortField = "securityLevelName";
							break;
						}
					case "basic:secLevelDegree":
						{
							sortField = "secLevelDegree";
							break;
						}
					default:
						{
							sortField = "modifyTime";
							break;
						}
				}
				result["mapNodes"] = (sortDesc ? mapsFav.OrderBy(x => x["sortType"]).ThenByDescending(x => x[sortField]) : mapsFav.OrderBy(x => x["sortType"]).ThenBy(x => x[sortField])).Skip((pageNumber - 1) * pageSize).Take(pageSize);
			}
			else
			{
				mapsFav = obj.Where(f => (int)f["fvType"] == 1).ToList();
				result["mapNodes"] = sortDesc ? mapsFav.OrderByDescending(x => x["fvName"]) : mapsFav.OrderBy(x => x["fvName"]);
				result["favTypeCount"] = mapsFav.Count();
			}
			List<DocViewInfo> listFiles;
			r = WebsiteUtility.Instance.DocumentManagement.GetFavoriteDocViewList(GetTokenByCondition(), 256, 0, out listFiles);
			result["docViewInfoList"] = listFiles;
			result["result"] = r;
		}

		/// <summary>
		/// 获取常用收藏夹
		/// </summary>
		protected void GetTopFavoritesByMobile(Dictionary<string, object> result)
		{
			int pageNumber = PageHelper.GetFormValue("pageNumber", 1);
			int pageSize = PageHelper.GetFormValue("pageSize", 10);
			//对常用收藏夹进行排序
			List<Dictionary<string, object>> mapsFav;
			int r = WebsiteUtility.Instance.SystemManagement.GetTopFavorites(GetTokenByCondition(), out mapsFav);
			result["mapNodes"] = mapsFav.OrderBy(x => x["fvType"]).ThenByDescending(x => x["fvName"]).Skip((pageNumber - 1) * pageSize)
				.Take(pageSize);
			result["result"] = r;
		}

		/// <summary>
		/// 添加收藏
		/// </summary>
		private void AddFavorite(Dictionary<string, object> result)
		{
			string parentFolderId = Context.Request.Form["fsId"];
			string type = Context.Request.Form["type"];
			string fvData = Context.Request.Form["fvData"];
			string favName = Context.Request.Form["favName"];

			if (string.IsNullOrEmpty(parentFolderId))
			{
				parentFolderId = "0";
			}

			int fvId;
			int fsType = 0;
			int r = -1;
			int parentId = int.Parse(parentFolderId);
			if (int.Parse(type) == 1)
			{
				fsType = (int)EDoc2FavorateType.OpenBox;
			}
			else
			{
				fsType = (int)EDoc2FavorateType.OpenFile;
			}

			bool isExist = false;

			if (fsType == 2)
			{
				isExist = WebsiteUtility.Instance.SystemManagement.ExistFileFavor(GetTokenByCondition(),
																				fvData,
																				parentId);
			}
			else
			{
				isExist = WebsiteUtility.Instance.SystemManagement.ExistFolderFavor(GetTokenByCondition(),
																				fvData,
																			   parentId);
			}
			if (isExist)
			{
				result["result"] = "exist";
			}
			else
			{
				r = WebsiteUtility.Instance.SystemManagement.AddFavorite(GetTokenByCondition(), favName, fsType, fvData, out fvId, parentId);
				if (r == 0)
				{
					//为指标添加收藏文档评分
					int userId = WebsiteUtility.Instance.EDoc2Managers.SignedInUserManager.GetSignedInUserId(GetTokenByCondition());
					WebsiteUtility.Instance.EDoc2Managers.EDoc2UserOperationCountManager.AddCollectFileCommentCount(userId);

				}
				result["result"] = r;
				result["favData"] = fvData;
				result["favName"] = favName;
				result["fsType"] = fsType;
			}
		}

		/// <summary>
		/// 添加分类
		/// </summary>
		private void AddFavoriteClassify(Dictionary<string, object> result)
		{
			string favName = Context.Request.Form["favName"];
			int fsId = 0;
			if (!WebsiteUtility.Instance.SystemManagement.ExistFavoriteClassify(GetTokenByCondition(), favName))
			{
				var r = WebsiteUtility.Instance.SystemManagement.AddFavoriteClassify(GetTokenByCondition(),
																					favName,
																					EDoc2ConstInt.PublicUserId,
																					"",
																					out fsId);
				result["result"] = r;
				result["favName"] = favName;
				result["fsId"] = fsId;
				result["fsType"] = EDoc2FavorateType.Classify;
			}
			else
			{
				result["result"] = "exist";
			}
		}

		/// <summary>
		/// 获取收藏小类
		/// </summary>
		private void GetFavoriteClassifysByUserId(Dictionary<string, object> result)
		{
			List<IFavoriteClassifyEntity> favList;
			int r = WebsiteUtility.Instance.SystemManagement.GetFavoriteClassifysByUserId(GetTokenByCondition(), out favList);
			result["reslut"] = r;
			result["favorList"] = favList;
		}

		/// <summary>
		/// 添加搜索栏收藏
		/// </summary>
		private void AddFavoriteSearch(Dictionary<string, object> result)
		{
			int fsId = 0;
			int parentId = 0;
			int fsType = EDoc2FavorateType.SearchIcon;
			var fvName = Context.Request.Form["fvName"];
			var fvData = Context.Request.Form["fvData"];
			bool isExist = WebsiteUtility.Instance.SystemManagement.ExistSearchFavorite(GetTokenByCondition(), fvName);
			if (isExist)
			{
				result["result"] = "exist";
			}
			else
			{
				int r = WebsiteUtility.Instance.SystemManagement.AddFavorite(GetTokenByCondition(),
																		fvName,
																		fsType,
																		fvData,
																		out fsId,
																		0);
				result["result"] = r;
				result["mnId"] = fsId;
				result["mnName"] = fvName;
				result["mnData"] = fvData;
				result["mnType"] = fsType;
				result["mnParentId"] = parentId;
				result["isFavoritSearch"] = true;
			}
		}

		/// <summary>
		/// 编辑搜索栏收藏
		/// </summary>
		private void EditFavoriteSearch(Dictionary<string, object> result)
		{
			int.TryParse(Context.Request.Form["fvId"], out int fvId);
			int parentId = 0;
			int fsType = EDoc2FavorateType.SearchIcon;
			var fvName = Context.Request.Form["fvName"];
			var fvData = Context.Request.Form["fvData"];
			int r = WebsiteUtility.Instance.SystemManagement.EditFavorite(GetTokenByCondition(),
																		fvId,
																		fvName,
																		fsType,
																		fvData,
																		0);
			result["result"] = r;
			result["mnId"] = fvId;
			result["mnName"] = fvName;
			result["mnData"] = fvData;
			result["mnType"] = fsType;
			result["mnParentId"] = parentId;
		}

		/// <summary>
		/// 删除搜索栏收藏
		/// </summary>
		private void DeleteFavoriteSearch(Dictionary<string, object> result)
		{
			int.TryParse(Context.Request.Form["fvId"], out int fvId);
			int r = WebsiteUtility.Instance.SystemManagement.DeleteFavorite(GetTokenByCondition(),
																		fvId);
			result["result"] = r;
		}

		/// <summary>
		/// 编辑分类名称
		/// </summary>
		private void EditFavoriteClassifyName(Dictionary<string, object> result)
		{
			string fsid = Context.Request.Form["fsid"];
			string favName = Context.Request.Form["favName"];
			bool isExist = WebsiteUtility.Instance.SystemManagement.ExistFavoriteClassify(GetTokenByCondition(), favName);
			int r = -1;
			if (isExist)
			{
				result["result"] = "exist";
			}
			else
			{
				r = WebsiteUtility.Instance.SystemManagement.EditFavoriteClassify(GetTokenByCondition(),
																				int.Parse(fsid),
																				favName,
																				EDoc2ConstInt.PublicUserId,
																				"");
				result["result"] = r;
				result["favName"] = favName;
			}
		}

		/// <summary>
		/// 移动文档
		/// </summary>
		private void MoveFavorite(Dictionary<string, object> result)
		{
			string fsid = Context.Request.Form["fsid"];
			string fvid = Context.Request.Form["fvid"];
			string favName = Context.Request.Form["favName"];
			string fvData = Context.Request.Form["fvData"];
			string fvType = Context.Request.Form["fvType"];
			if (string.IsNullOrEmpty(fsid))
			{
				fsid = "0";
			}
			int parentId = int.Parse(fsid);
			int newFavType = int.Parse(fvType) == (int)EDoc2FavorateType.OpenBox ?
								 (int)EDoc2FavorateType.OpenBox : (int)EDoc2FavorateType.OpenFile;
			bool isExist;
			if (newFavType == 2)
			{
				isExist = WebsiteUtility.Instance.SystemManagement.ExistFileFavor(GetTokenByCondition(),
																				fvData,
																				parentId);
			}
			else
			{
				isExist = WebsiteUtility.Instance.SystemManagement.ExistFolderFavor(GetTokenByCondition(),
																				fvData,
																				parentId);
			}
			if (isExist)
			{
				result["result"] = "exist";
			}
			else
			{
				int r = WebsiteUtility.Instance.SystemManagement.EditFavorite(GetTokenByCondition(),
																		int.Parse(fvid),
																		favName,
																		newFavType,
																		fvData,
																		parentId);
				result["result"] = r;
			}

		}

		/// <summary>
		/// 删除分类
		/// </summary>
		private void DeleteFavoriteClassify(Dictionary<string, object> result)
		{
			string fsid = Context.Request.Form["fsid"];
			int r = WebsiteUtility.Instance.SystemManagement.DeleteFavoriteClassify(GetTokenByCondition(), int.Parse(fsid));
			result["result"] = r;
		}

		/// <summary>
		/// 删除文档
		/// </summary>
		private void DeleteFavoriteByUserId(Dictionary<string, object> result)
		{
			string fvId = Context.Request.Form["id"];
			int r = WebsiteUtility.Instance.SystemManagement.DeleteFavoriteByUserId(GetTokenByCondition(), fvId);
			result["result"] = r;
		}

		/// <summary>
		/// 删除文档
		/// </summary>
		private void DeleteFavoriteByIdType(Dictionary<string, object> result)
		{
			string id = Context.Request.Form["id"];
			string type = Context.Request.Form["type"];
			int fsType = 0;
			if (int.Parse(type) == 1)
			{
				//box
				fsType = EDoc2FavorateType.OpenBox;
			}
			else
			{
				//文件
				fsType = EDoc2FavorateType.OpenFile;
			}
			int r = WebsiteUtility.Instance.SystemManagement.DeleteFavoriteByIdType(GetTokenByCondition(), id, fsType.ToString());
			result["result"] = r;
		}

		/// <summary>
		/// 批量删除文档（前台批量删除新标签页下的正常收藏）
		/// </summary>
		private void DeleteFavoriteByIdTypes(Dictionary<string, object> result)
		{
			string[] favObjs = PageHelper.GetRequestValue("favObj").Split(',');
			result["result"] = 0;
			foreach (string favObj in favObjs)
			{
				//单个删除：favObj表示id:type
				string favId = favObj.Split(':')[0];
				string favType = favObj.Split(':')[1];
				int fsType = 0;
				if (int.Parse(favType) == 1)
				{
					//box
					fsType = EDoc2FavorateType.OpenBox;
				}
				else
				{
					//文件
					fsType = EDoc2FavorateType.OpenFile;
				}
				int r = WebsiteUtility.Instance.SystemManagement.DeleteFavoriteByIdType(GetTokenByCondition(), favId, fsType.ToString());
				if (r != 0)
				{
					result["result"] = r;
					break;
				}
			}

		}

		/// <summary>
		/// 批量添加收藏
		/// </summary>
		private void AddFavorites(Dictionary<string, object> result)
		{
			string token = GetTokenByCondition();
			string ids = Context.Request.Form["ids"];
			if (string.IsNullOrEmpty(ids))
			{
				result["result"] = "exist";
				return;
			}
			string[] fileIds = ids.Split(',');
			string[] fileTypes = Context.Request.Form["types"].ToString().Split(',');
			int fsId = int.Parse(Context.Request.Form["fsId"]);
			int fvType = 0;
			int fvId = 0;
			int r = -1;

			/*================前台新标签 保存常用收藏夹  检测是否已经存在收藏夹中================*/
			for (int i = 0; i < fileIds.Length; i++)
			{
				string fileId = fileIds[i];
				fvType = int.Parse(fileTypes[i]) == 1 ? EDoc2FavorateType.OpenBox : EDoc2FavorateType.OpenFile;
				bool isExist = false;
				if (fvType == 2)
				{
					isExist = WebsiteUtility.Instance.SystemManagement.ExistFileFavor(
																			token,
																			fileId,
																			fsId);
				}
				else
				{
					isExist = WebsiteUtility.Instance.SystemManagement.ExistFolderFavor(
																			token,
																			fileId,
																			fsId);
				}

				if (!isExist)
				{
					if (int.Parse(fileTypes[i]) == 1)
					{
						IEDoc2Folder folderModle = null;
						WebsiteUtility.Instance.DocumentManagement.GetFolderById(int.Parse(fileIds[i]), out folderModle);

						r = WebsiteUtility.Instance.SystemManagement.AddFavorite(token, folderModle.FolderName, fvType,
																			fileIds[i], out fvId, fsId);
					}
					else
					{
						IEDoc2File fileMolde;
						WebsiteUtility.Instance.DocumentManagement.GetFileById(Convert.ToInt32(fileIds[i]), out fileMolde);
						r = WebsiteUtility.Instance.SystemManagement.AddFavorite(token, fileMolde.FileName, fvType,
																			fileIds[i], out fvId, fsId);
					}
				}

				result["isExistresult"] = isExist;
			}
			if (r == 0)
			{
				//为指标添加收藏文档评分
				int userId = WebsiteUtility.Instance.EDoc2Managers.SignedInUserManager.GetSignedInUserId(token);
				WebsiteUtility.Instance.EDoc2Managers.EDoc2UserOperationCountManager.AddCollectFileCommentCount(userId);
			}
			result["result"] = r;
		}

		/// <summary>
		/// 批量删除文档
		/// </summary>
		private void DeleteFavorites(Dictionary<string, object> result)
		{
			string ids = Context.Request.Form["ids"];
			if (string.IsNullOrEmpty(ids))
			{
				result["result"] = 1;
				return;
			}
			string[] fileIds = ids.Split(',');
			int r = -1;
			for (int i = 0; i < fileIds.Length; i++)
			{
				string fileId = fileIds[i];
				int fId = 0;
				if (int.TryParse(fileId, out fId))
				{
					r = WebsiteUtility.Instance.SystemManagement.DeleteFavorite(GetTokenByCondition(), fId);
				}

			}
			result["result"] = r;
		}

		/// <summary>
		/// 批量移动文档
		/// </summary>
		private void MoveFavorites(Dictionary<string, object> result)
		{
			string fvids = Context.Request.Form["fvids"];
			int r = -1;
			if (string.IsNullOrEmpty(fvids))
			{
				result["result"] = 1;
				return;
			}
			string fsid = Context.Request.Form["fsid"];
			string[] fileIds = Context.Request.Form["fvids"].ToString().Split(',');
			string[] favNames = Context.Request.Form["favNames"].ToString().Split(',');
			string[] fvDatas = Context.Request.Form["fvDatas"].ToString().Split(',');
			string[] fvTypes = Context.Request.Form["fvTypes"].ToString().Split(',');
			if (string.IsNullOrEmpty(fsid))
			{
				fsid = "0";
			}
			int parentId = int.Parse(fsid);
			string token = GetTokenByCondition();
			for (int i = 0; i < fileIds.Length; i++)
			{
				int newFavType = int.Parse(fvTypes[i]) == (int)EDoc2FavorateType.OpenBox ?
								 (int)EDoc2FavorateType.OpenBox : (int)EDoc2FavorateType.OpenFile;
				string fvData = fvDatas[i];
				bool isExist = false;
				if (newFavType == 2)
				{
					isExist = WebsiteUtility.Instance.SystemManagement.ExistFileFavor(token,
																					fvData,
																					parentId);
				}
				else
				{
					isExist = WebsiteUtility.Instance.SystemManagement.ExistFolderFavor(token,
																					fvData,
																					parentId);
				}
				if (!isExist)
				{
					r = WebsiteUtility.Instance.SystemManagement.EditFavorite(token,
																		int.Parse(fileIds[i]),
																		favNames[i],
																		newFavType,
																		fvData,
																		parentId);
				}
				else
				{
					result["result"] = "exist";
					return;
				}
			}
			result["result"] = r;
		}

		protected void GetOutLookBatTips(Dictionary<string, object> result)
		{
		}



		/// <summary>
		/// 获取文件或文件的最新版
		/// </summary>
		/// <param name="result"></param>
		protected void GetFileOrFileVerById(Dictionary<string, object> result)
		{
			var fileId = Context.Request.Form["fileId"];
			var fileVerId = Context.Request.Form["fileVerId"];
			var shareId = Context.Request.Form["shareId"]; //文件共享串，有这个值则为共享链接
			var code = Context.Request.Form["code"]; //生成共享链接时的验证码

			string token = GetTokenByCondition();
			int docPermission = -1;
			int fId = 0;
			int fvId = 0;
			int r = -1;

			int.TryParse(fileId, out fId);
			int.TryParse(fileVerId, out fvId);

			IEDoc2File fileInfo = null;
			IEDoc2FileVer fileVerInfo = null;
			bool useVer = false;
			r = WebsiteUtility.Instance.DocumentManagement.GetFileById(fId, out fileInfo);
			if (fvId > 0)
			{
				r = WebsiteUtility.Instance.DocumentManagement.GetFileVerById(fvId, out fileVerInfo);
				if (r == 0)
				{
					fId = fileVerInfo.File_Id;
					WebsiteUtility.Instance.DocumentManagement.GetFileById(fId, out fileInfo);
					useVer = true;
				}
			}
			else if (fId != 0 && r == 0)
			{
				fileVerInfo = WebsiteUtility.Instance.EDoc2FileManagement.GetLastVersion(fId, fileInfo.FileType);
				fvId = fileVerInfo.File_VerId;
			}
			int fileCurVerId = useVer ? fileVerInfo.File_VerId : fileInfo?.FileId ?? 0;
			int fileType = 2;
			string name = useVer ? fileVerInfo.File_VerName : fileInfo.FileName;

			int userId = OrgServiceFactory.UserService.GetCurrentUserIdentityId(token);
			r = WebsiteUtility.Instance.DocumentManagement.GetFileUserPermission(token, fId, out docPermission);

			Dictionary<string, object> docInfo = new Dictionary<string, object>();
			SetDocValue(docInfo, "code", string.IsNullOrEmpty(code) ? string.Empty : code.ToString());
			SetDocValue(docInfo, "createTime", fileInfo.FileCreateTime);
			SetDocValue(docInfo, "creatorId", fileInfo.FileCreateOperator);
			SetDocValue(docInfo, "creatorName", fileInfo.FileCreateOperatorName);
			SetDocValue(docInfo, "currentOperatorId", fileInfo.FileCurrentOperatorId);
			SetDocValue(docInfo, "currentOperator", fileInfo.FileCurrentOperatorName);
			SetDocValue(docInfo, "curSize", fileInfo.FileCurSize);
			SetDocValue(docInfo, "curVerId", fileInfo.FileCurVerId);
			SetDocValue(docInfo, "curVerNumStr", fileInfo.FileCurVerNumStr);
			SetDocValue(docInfo, "editorId", fileInfo.FileModifyOperator);
			SetDocValue(docInfo, "editorName", fileInfo.FileModifyOperatorName);
			SetDocValue(docInfo, "effectiveTime", fileInfo.FileEffectiveTime);
			SetDocValue(docInfo, "FileCipherText", fileInfo.FileCipherText);
			SetDocValue(docInfo, "fileType", fileInfo.FileType);
			SetDocValue(docInfo, "id", fileCurVerId);
			SetDocValue(docInfo, "isDeleted", fileInfo.IsDeleted);
			SetDocValue(docInfo, "lastVerId", fileInfo.FileLastVerId);
			SetDocValue(docInfo, "lastVerNumStr", fileInfo.FileLastVerNumStr);
			SetDocValue(docInfo, "modifyTime", fileInfo.FileModifyTime);
			SetDocValue(docInfo, "name", name);
			SetDocValue(docInfo, "parentFolderId", fileInfo.ParentFolderId);
			SetDocValue(docInfo, "path", fileInfo.FilePath);
			SetDocValue(docInfo, "permission", docPermission);
			SetDocValue(docInfo, "remark", fileInfo.FileRemark);
			SetDocValue(docInfo, "securityLevelId", fileInfo.SecurityLevelId);
			SetDocValue(docInfo, "size", fileInfo.FileLastSize);
			SetDocValue(docInfo, "state", fileInfo.FileState);
			SetDocValue(docInfo, "type", fileType);

			result["docInfo"] = docInfo;
			result["result"] = r;
		}

		private void SetDocValue(Dictionary<string, object> dict, string key, object content)
		{
			if (dict != null && !string.IsNullOrEmpty(key))
			{
				try
				{
					dict[key] = content;
				}
				catch
				{ }
			}
		}

		/// <summary>
		/// 获取文档的元数据
		/// </summary>
		/// <param name="result"></param>
		protected void GetFileMetaData(Dictionary<string, object> result)
		{
			var fileId = Convert.ToInt32(Context.Request.Form["fileId"]);
			var fileVerId = Convert.ToInt32(Context.Request.Form["fileVerId"]);

			IEDoc2File fileInfo = null;
			var r = WebsiteUtility.Instance.DocumentManagement.GetFileById(fileId, out fileInfo);

			if (fileInfo != null && fileInfo.FileId > 0)
			{
				List<IEDoc2MetaObjType> objTypes;
				r = WebsiteUtility.Instance.EDoc2FileManagement.GetFileMetaData(fileVerId, fileId, out objTypes);
				if (r == (int)EDocErrorCode.Success)
				{
					List<Dictionary<string, object>> objtypes = new List<Dictionary<string, object>>();

					//加载元数据对象类型和元数据对象类型值
					foreach (var objType in objTypes)
					{
						var objTypeValues = objType.EDoc2MetaValueList;

						IEDoc2MetaType metaType;
						WebsiteUtility.Instance.MetaDataManagement.GetMetaTypeById(GetTokenByCondition(), objType.TypeId, out metaType);

						Dictionary<string, object> obj = new Dictionary<string, object>();
						obj["objData"] = objType.ObjData;
						obj["objId"] = objType.ObjId;
						obj["objType"] = objType.ObjType;
						obj["typeId"] = objType.TypeId;
						obj["typeName"] = metaType.TypeName;

						//加载元数据对象类型文档权限
						int userPermByObjTypeDM;
						WebsiteUtility.Instance.MetaDataManagement.GetCurrentUserMetaTypePerm(GetTokenByCondition(), objType.TypeId, out userPermByObjTypeDM);
						obj["permData"] = userPermByObjTypeDM;

						//加载元数据对象类型文档属性权限
						int userAttrPermByObjTypeDM;
						WebsiteUtility.Instance.MetaDataManagement.GetCurrentUserMetaTypeAttrPerm(GetTokenByCondition(), objType.TypeId, out userAttrPermByObjTypeDM);
						obj["attrPermData"] = userAttrPermByObjTypeDM;

						//加载元数据对象类型下的所有属性
						List<IEDoc2MetaAttr> metaAttrs;
						WebsiteUtility.Instance.MetaDataManagement.GetMetaAttrByTypeId(GetTokenByCondition(), objType.TypeId, out metaAttrs);

						//组装元数据对象类型值
						List<Dictionary<string, object>> objTypeValuess = new List<Dictionary<string, object>>();
						foreach (var value in objTypeValues)
						{
							Dictionary<string, object> val = new Dictionary<string, object>();
							val["attrId"] = value.AttrId;
							val["attrPath"] = value.AttrPath;
							val["attrValue"] = value.AttrValue;
							val["objId"] = value.ObjId;
							val["objType"] = value.ObjType;
							objTypeValuess.Add(val);

							foreach (var metaAttr in metaAttrs)
							{
								//因为元数据值ID对应的是文档ID，所以文档形式的属性要获取其文档Name返回给客户端
								if (metaAttr.AttrId == value.AttrId)
								{
									//如果是文档类型属性，获取文档对象Name
									if (metaAttr.AttrType == "C0613A11-E963-4543-8F6B-F48B4454DA88")
									{
										val["attrValue"] = "";
										if (value.AttrValue != "")
										{
											IEDoc2File attrFile;
											r = WebsiteUtility.Instance.DocumentManagement.GetFileById(int.Parse(value.AttrValue), out attrFile);
											if (r == (int)EDocErrorCode.Success)
											{
												val["attrValue"] = attrFile.FileName;
											}
										}

									}
									if (metaAttr.AttrType == "C0613A11-E963-4543-8F6B-F48B4454DA89")
									{
										val["attrValue"] = "";
										if (value.AttrValue != "")
										{
											IEDoc2Folder attrFolder;
											r = WebsiteUtility.Instance.DocumentManagement.GetFolderById(int.Parse(value.AttrValue), out attrFolder);
											if (r == (int)EDocErrorCode.Success)
											{
												val["attrValue"] = attrFolder.FolderName.Replace("PublicRoot", WebsiteUtility.GetCompanyName()).Replace("PersonalRoot", WebsiteUtility.GetPersonalSpaceName());
											}
										}
									}
									//如果是标签类型属性，获取多个标签
									if (metaAttr.AttrType == "C0613A11-E963-4543-8F6B-F48B4454DA86")
									{
										val["attrValue"] = "";
										string[] tagArr = value.AttrValue.Split(' ');
										string tag = "";
										for (int i = 1; i < tagArr.Length; i++)
										{
											string item = tagArr[i];
											if (item != "")
											{
												if (tag == "")
												{
													tag += item;
												}
												else
												{
													tag = tag + " " + item;
												}
											}
										}
										val["attrValue"] = tag;
									}
									val["attrName"] = metaAttr.AttrName;
								}
							}
						}
						obj["metaAttrValues"] = objTypeValuess;

						objtypes.Add(obj);
					}
					result["metaObjTypes"] = objtypes;
				}
			}
			result["result"] = r;
		}

		/// <summary>
		/// 判断是否开启了更新父级文档头
		/// </summary>
		/// <param name="token"></param>
		/// <param name="folderId"></param>
		/// <param name="fileId"></param>
		/// <returns></returns>
		private bool UpdateFileStart(string token, int folderId, int fileId)
		{
			IEDoc2Folder folderInfo;
			WebsiteUtility.Instance.DocumentManagement.GetFolderById(folderId, out folderInfo);
			if (folderInfo == null || !folderInfo.FolderPath.StartsWith(EDoc2MetaConst.DefaultRootId.ToString()))
				return false;

			List<IEDoc2MetaObjType> metaTypeList = new List<IEDoc2MetaObjType>();
			bool updateFolderMetaData = false;
			int r = WebsiteUtility.Instance.EDoc2FolderManagement.GetFolderMetaTypesAndValues(folderId, EDoc2StandardModuleConst.Folder, ref metaTypeList, false, ref updateFolderMetaData);
			if (r == (int)EDocErrorCode.Success)
			{
				foreach (var type in metaTypeList)
				{
					if ((type.ObjData & EDoc2MetaConst.ObjDataIsSystem) == EDoc2MetaConst.ObjDataIsSystem)
					{
						updateFolderMetaData = true;
						break;
					}
				}
			}
			if (updateFolderMetaData)
			{
				// 更新文档头
				WebsiteUtility.Instance.EDoc2FileManagement.fileMetadataMaintenance(token, fileId, true);
			}
			return updateFolderMetaData;
		}
	}
}
