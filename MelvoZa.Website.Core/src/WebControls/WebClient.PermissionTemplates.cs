using MelvoZa;
using MelvoZa.Document;
using MelvoZa.Dto;
using MelvoZa.Dto.Search;
using MelvoZa.Form;
using MelvoZa.Form.Data;
using MelvoZa.IAppService;
using MelvoZa.Package;
using MelvoZa.Package.Log;
using MelvoZa.PermCtrl;
using MelvoZa.PermCtrl.DocPerm;
using MelvoZa.Rule;
using MelvoZa.Form.Core;
using MelvoZa.Website.WebControls;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NPOI.HSSF.UserModel;
using NPOI.SS.Formula.Functions;
using NPOI.SS.UserModel;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Net.Http;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace MelvoZa.Website.WebControls
{
    public partial class WebClient : RichClientControl
    {
        #region 评估文件使用

        protected void GetFileFacetSearch(Dictionary<string, object> result)
        {
            string searchXML = (string)Context.Request.Form["searchXml"];
            var facetType = System.Convert.ToInt32((string)Context.Request.Form["facetType"]);
            var facetLength = System.Convert.ToInt32((string)Context.Request.Form["facetLength"]);
            var searchLocation = (string)Context.Request.Form["searchLocation"];
            string facetResult = string.Empty;

            if (searchLocation == "enterprise")
            {
                var token = GetTokenByCondition();
                var userId = WebsiteUtility.Instance.EDoc2Managers.SignedInUserManager.GetSignedInUserId(token);

                searchXML = WebsiteUtility.Instance.SearchManagement.BuildQueryByPermTree(userId, WebsiteUtility.Instance.TopPublicFolderId, searchXML, "File");
            }

            WebsiteUtility.Instance.SearchManagement.IndexAggsSearch("file", searchXML, ref facetResult);

            var resultDictionary = new Dictionary<string, IList<FacetField>>();
            var facetQueriesResult = new List<FacetField>();
            if (facetResult != null)
            {
                var resultJsonObject = JObject.Parse(facetResult);

                //date range facet
                var rangeResult = resultJsonObject.SelectToken("aggregations.range.buckets");
                if (null != rangeResult && rangeResult.Count() > 0)
                {
                    foreach (var rangeToken in rangeResult)
                    {
                        facetQueriesResult.Add(new FacetField() { Name = rangeToken["key"].ToString(), Count = (int)rangeToken["doc_count"] });
                    }
                }


                //文件路径
                var prefixResult = resultJsonObject.SelectToken(string.Format("aggregations.facetfilepath_{0}.buckets", facetLength));
                if (null != prefixResult && prefixResult.Count() > 0)
                {
                    IList<FacetField> filePathList = new List<FacetField>();
                    foreach (var facet in prefixResult)
                    {
                        filePathList.Add(new FacetField() { Name = facet["key"].ToString(), Count = (int)facet["doc_count"] });
                    }

                    resultDictionary.Add("facetfilepath", filePathList);
                }
                else
                {
                    resultDictionary.Add("facetfilepath", new List<FacetField>());
                }

                //文件类型
                var extResult = resultJsonObject.SelectToken("aggregations.fileextname.buckets");
                if (null != extResult && extResult.Count() > 0)
                {
                    IList<FacetField> fileExtList = new List<FacetField>();
                    foreach (var facet in extResult)
                    {
                        fileExtList.Add(new FacetField() { Name = facet["key"].ToString(), Count = (int)facet["doc_count"] });
                    }
                    resultDictionary.Add("fileextname", fileExtList);
                }
                else
                {
                    resultDictionary.Add("fileextname", new List<FacetField>());
                }
            }

            var dRuleResult = new Dictionary<string, object>();

            IList<FacetField> facetfilepath = null;
            IList<FacetField> fileextname = null;
            if (resultDictionary != null && resultDictionary.Count > 0)
            {
                facetfilepath = resultDictionary["facetfilepath"];
                fileextname = resultDictionary["fileextname"];
            }

            var filePathdic = new List<Dictionary<string, object>>();
            var fileExtNameDic = new List<Dictionary<string, object>>();
            var facetQueryDic = new List<Dictionary<string, object>>();

            var options = new ParallelOptions();
            if (this.PermCalcuMaxDegreeOfParallelism > 0)
            {
                options.MaxDegreeOfParallelism = this.PermCalcuMaxDegreeOfParallelism;
            }

            if (facetfilepath != null)
            {
                if (facetType == 0 || facetType == 1)
                {
                    var operatorId = WebsiteUtility.CurrentUser.IdentityId;
                    if (WebsiteUtility.CurrentUser.ID == WebsiteUtility.Instance.SystemUserId)
                    {
                        Parallel.For(0, facetfilepath.Count, options, (i) =>
                        {
                            if (facetfilepath[i] != null)//去掉null值或者key值
                            {
                                var folderPath = facetfilepath[i].Name;
                                var pathArray = facetfilepath[i].Name.Substring(0, facetfilepath[i].Name.Length - 1).Split('\\');
                                if (pathArray.Length <= 1 || pathArray[pathArray.Length - 1] == "")
                                {
                                    return;
                                }

                                int folderId = int.Parse(pathArray[pathArray.Length - 1]);//路径上的folderid结尾有个\

                                IEDoc2Folder folderInfo;
                                WebsiteUtility.Instance.DocumentManagement.GetFolderById(folderId, out folderInfo);


                                var folder = new Dictionary<string, object>();
                                folder["Count"] = facetfilepath[i].Count;
                                folder["Name"] = facetfilepath[i].Name;
                                if (folderInfo != null && folderInfo.FolderId > 0)
                                {
                                    folder["folderName"] = folderInfo.FolderName;
                                }
                                else
                                {
                                    folder["folderName"] = "";
                                }

                                lock (filePathdic)
                                {
                                    filePathdic.Add(folder);
                                }
                            }
                        });
                    }
                    else
                    {
                        Parallel.For(0, facetfilepath.Count, options, (i) =>
                        {
                            if (facetfilepath[i] != null)//去掉null值或者key值
                            {
                                var folderPath = facetfilepath[i].Name;
                                var pathArray = facetfilepath[i].Name.Substring(0, facetfilepath[i].Name.Length - 1).Split('\\');//文件夹path以\结尾因此需要去掉
                                if (pathArray.Length <= 1 || pathArray[pathArray.Length - 1] == "")
                                {
                                    return;
                                }

                                int folderId = int.Parse(pathArray[pathArray.Length - 1]);//路径上的folderid结尾有个\

                                IEDoc2Folder folderInfo;
                                WebsiteUtility.Instance.DocumentManagement.GetFolderById(folderId, out folderInfo);
                                if (folderInfo == null)
                                {
                                    return;
                                }

                                if ((this.docPermCalculator.CalculateFolderPerm(folderId, folderInfo.FolderPath, folderInfo.FolderCreateOperator, operatorId) & (int)DocPermission.PERM_DOC_READ) > 0)
                                {
                                    var folder = new Dictionary<string, object>();
                                    folder["Count"] = facetfilepath[i].Count;
                                    folder["Name"] = facetfilepath[i].Name;
                                    if (folderInfo != null && folderInfo.FolderId > 0)
                                    {
                                        folder["folderName"] = folderInfo.FolderName;
                                    }
                                    else
                                    {
                                        folder["folderName"] = "";
                                    }

                                    lock (filePathdic)
                                    {
                                        filePathdic.Add(folder);
                                    }
                                }
                                else
                                {
                                    if (this.docPermCalculator.CanDisplayInList(folderId, operatorId, folderInfo.FolderPath))
                                    {
                                        var folder = new Dictionary<string, object>();
                                        folder["Count"] = facetfilepath[i].Count;
                                        folder["Name"] = facetfilepath[i].Name;
                                        if (folderInfo != null && folderInfo.FolderId > 0)
                                        {
                                            folder["folderName"] = folderInfo.FolderName;
                                        }
                                        else
                                        {
                                            folder["folderName"] = "";
                                        }

                                        lock (filePathdic)
                                        {
                                            filePathdic.Add(folder);
                                        }
                                    }
                                }
                            }
                        });
                    }


                }

            }

            dRuleResult["facetfilepath"] = filePathdic;

            if (fileextname != null && (facetType == 0 || facetType == 2 || facetType == 3))
            {
                Parallel.For(0, fileextname.Count, options, (i) =>
                {
                    var fileExt = new Dictionary<string, object>();
                    fileExt["Count"] = fileextname[i].Count;
                    fileExt["Name"] = fileextname[i].Name;
                    lock (fileExtNameDic)
                    {
                        fileExtNameDic.Add(fileExt);
                    }
                });
            }
            dRuleResult["fileextname"] = fileExtNameDic;

            if (facetQueriesResult != null)
            {
                Parallel.For(0, facetQueriesResult.Count, options, (i) =>
                {
                    var facetQuery = new Dictionary<string, object>();
                    facetQuery["Count"] = facetQueriesResult[i].Count;
                    facetQuery["Name"] = facetQueriesResult[i].Name;
                    lock (facetQueryDic)
                    {
                        facetQueryDic.Add(facetQuery);
                    }
                });
            }
            dRuleResult["facetQuery"] = facetQueryDic;

            result["facetList"] = dRuleResult;
        }

        #endregion
        protected void GetSearchClause(Dictionary<string, object> result)
        {
            var token = GetTokenByCondition();
            var searchString = (string)Context.Request.Form["searchString"];
            var condition = (string)Context.Request.Form["searchType"];
            List<IEDoc2SearchClause> searchClause;

            var count = WebsiteUtility.Instance.SearchManagement.GetQueryList(token, searchString, condition, out searchClause);
            result["result"] = count;

            var searchCaluseList = new List<Dictionary<string, object>>();

            foreach (var item in searchClause)
            {
                var searchDict = new Dictionary<string, object>();
                searchDict["occur"] = item.Occur;
                searchDict["field"] = item.Field;
                searchDict["text"] = item.Text;
                searchCaluseList.Add(searchDict);
            }

            result["searchClause"] = searchCaluseList;
        }

        #region 当前用户有权限模块

        protected Dictionary<string, object> GetPermissionTypeDic(IDocPermissionTypeInfo permissionTypeInfo)
        {
            var permTypeDict = new Dictionary<string, object>();
            permTypeDict["Index"] = permissionTypeInfo.Index;
            permTypeDict["sortOrder"] = permissionTypeInfo.SortOrder;
            permTypeDict["name"] = permissionTypeInfo.Name;
            permTypeDict["level"] = permissionTypeInfo.Level;
            return permTypeDict;
        }
        protected List<Dictionary<string, object>> GetPermissionTypeInfoList(Dictionary<string, object> result = null)
        {
            var token = GetTokenByCondition();

            List<IDocPermissionTypeInfo> permissionTypes;
            WebsiteUtility.Instance.DocumentManagement.GetDocPermissionTypes(token, out permissionTypes);

            var dRuleResult = new Dictionary<string, object>();
            var permType = new List<Dictionary<string, object>>();

            foreach (var permissionTypeInfo in permissionTypes)
            {
                permType.Add(this.GetPermissionTypeDic(permissionTypeInfo));
            }

            if (result != null)
            {
                result["permissionTypes"] = permType;
            }
            return permType;
        }

        protected void GetPermissionTypeInfo(Dictionary<string, object> result)
        {
            var token = GetTokenByCondition();

            List<IDocPermissionTypeInfo> permissionTypes;
            WebsiteUtility.Instance.DocumentManagement.GetDocPermissionTypes(token, out permissionTypes);

            result["permissionTypes"] = permissionTypes;
            result["totalCount"] = permissionTypes.Count;
        }
        protected void SetDocPermissionType(Dictionary<string, object> result)
        {
            var token = GetTokenByCondition();

            var permTypesStr = (string)Context.Request.Form["permTypesStr"];
            var permTypesAry = permTypesStr.Split('\n');
            foreach (var permTypeStr in permTypesAry)
            {
                var permType = permTypeStr.Split(',');
                int permissionType, permissionMask, displayOrder;
                if (!int.TryParse(permType[0], out permissionType))
                {
                    return;//不合法，直接返回
                }
                if (!int.TryParse(permType[1], out permissionMask))
                {
                    return;//不合法，直接返回
                }
                if (!int.TryParse(permType[2], out displayOrder))
                {
                    return;//不合法，直接返回
                }

                int resultH = WebsiteUtility.Instance.DocumentManagement.SetDocPermissionType(token, permissionType, displayOrder, permissionMask);
                if (resultH == 0)
                {
                    result["result"] = resultH;
                }
            }

        }
        protected List<Dictionary<string, object>> GetTemplatePermissionNext()
        {

            List<IPermissionTemplate> PermissionTemplate;
            WebsiteUtility.Instance.DocumentManagement.GetTemplatePermission(out PermissionTemplate);

            List<Dictionary<string, object>> templateList = new List<Dictionary<string, object>>();
            foreach (IPermissionTemplate permissionTemplate in PermissionTemplate)
            {
                templateList.Add(GetTemplatePermissionDic(permissionTemplate));
            }

            return templateList;
        }

        protected Dictionary<string, object> GetTemplatePermissionPermDic(IPermissionTemplatePerm PermissionTemplatePerm)
        {

            var templatePermissionDict = new Dictionary<string, object>();

            templatePermissionDict["templateId"] = PermissionTemplatePerm.templateId;
            templatePermissionDict["memberType"] = PermissionTemplatePerm.memberType;
            templatePermissionDict["memberId"] = PermissionTemplatePerm.memberId;
            templatePermissionDict["perm"] = PermissionTemplatePerm.permission;
            templatePermissionDict["startTime"] = PermissionTemplatePerm.startTime;
            templatePermissionDict["expiredTime"] = PermissionTemplatePerm.expiredTime;

            string memberName = WebsiteUtility.Instance.OrgnizationManagement.GetMemberName(PermissionTemplatePerm.memberType, PermissionTemplatePerm.memberId, false);
            templatePermissionDict["memberName"] = memberName;

            templatePermissionDict["flag"] = 0;

            templatePermissionDict["permFiles"] = PermissionTemplatePerm.permPermFiles;
            templatePermissionDict["permFolders"] = PermissionTemplatePerm.permPermFolders;
            templatePermissionDict["permFileVers"] = PermissionTemplatePerm.permPermFileVers;
            templatePermissionDict["permCateId"] = PermissionTemplatePerm.permCateId;
            templatePermissionDict["permFileAttachs"] = PermissionTemplatePerm.permPermFileAttachs;

            return templatePermissionDict;
        }

        protected List<Dictionary<string, object>> GetTemplatePermissionPerm()
        {

            List<IPermissionTemplatePerm> PermissionTemplatePerm;
            WebsiteUtility.Instance.DocumentManagement.GetTemplatePermissionPerm(out PermissionTemplatePerm);
            List<Dictionary<string, object>> templatepermList = new List<Dictionary<string, object>>();
            foreach (IPermissionTemplatePerm permissionTemplatePerm in PermissionTemplatePerm)
            {
                templatepermList.Add(GetTemplatePermissionPermDic(permissionTemplatePerm));
            }

            return templatepermList;
        }

        protected void GetPermTemplateByTemplateId(Dictionary<string, object> result)
        {
            try
            {
                int templateId = System.Convert.ToInt32((string)Context.Request.Form["templateId"]);
                List<Dictionary<string, object>> PermTemplates = new List<Dictionary<string, object>>();

                PermTemplates = this.GetTemplatePermissionPerm();

                List<Dictionary<string, object>> lstTemplates = new List<Dictionary<string, object>>();
                if (PermTemplates.Count > 0)
                {
                    foreach (Dictionary<string, object> dic in PermTemplates)
                    {
                        if (System.Convert.ToInt32(dic["templateId"]) == templateId)
                        {
                            lstTemplates.Add(dic);
                        }
                    }
                    result["dtPermTemplate"] = lstTemplates;
                    result["result"] = (int)0;
                }
                else
                {
                    result["result"] = (int)1;
                }
            }
            catch (Exception)
            {
                result["result"] = (int)1;
            }
        }

        protected void ResetPermissionTypeInfoList(Dictionary<string, object> result)
        {
            var token = GetTokenByCondition();
            int resultCode = WebsiteUtility.Instance.DocumentManagement.ResetDocPermissionTypes(token);
            if (resultCode == 0)
            {
                result["defaultPermission"] = this.GetPermissionTypeInfoList();
            }
            result["result"] = resultCode;
        }
        protected void DeleteTemplatePermissionPerm(Dictionary<string, object> result)
        {
            //前台那边只能做选中多个   单个删除 的可能性部大  所以只需传过来的字符串只需按id分割就OK了
            var str = (string)Context.Request.Form["strInfo"];

            string[] templatesParas = str.Split('\n');
            int resultH = 0;
            try
            {
                for (int i = 0; i < templatesParas.Length - 1; i++)
                {
                    string[] templatesPara = templatesParas[i].Split(',');

                    int permid = System.Convert.ToInt32(templatesPara[0]);
                    int templateid = System.Convert.ToInt32(templatesPara[1]);
                    int membertype = System.Convert.ToInt32(templatesPara[2]);

                    resultH += WebsiteUtility.Instance.DocumentManagement.DeleteTemplatePermissionPermS(permid, membertype, templateid);

                    result["templateId"] = permid;
                }
            }
            catch (Exception)
            {
                resultH = 1;
            }
            result["result"] = resultH;
        }

        protected void UpdateTemplatePermissionPerm(Dictionary<string, object> result)
        {
            var str = (string)Context.Request.Form["strInfoModify"];

            string[] templatesParas = str.Split('\n');
            int resultH = 0;
            try
            {
                for (int i = 0; i < templatesParas.Length - 1; i++)
                {
                    string[] templatesPara = templatesParas[i].Split(',');

                    int permid = System.Convert.ToInt32(templatesPara[0]);  //permid指的是  按照  模板id和成员id查找对应模板权限类 其中的一个

                    int member_id = System.Convert.ToInt32(templatesPara[1]);

                    int memberTemplateId = System.Convert.ToInt32(templatesPara[2]);


                    int membertype = System.Convert.ToInt32(templatesPara[3]);
                    DateTime startTime = System.Convert.ToDateTime(templatesPara[4]);
                    DateTime expiredTime = System.Convert.ToDateTime(templatesPara[5]);
                    int permission = 0;
                    int folderpermission = 0;

                    int permFiles = System.Convert.ToInt32(templatesPara[6]);
                    int permFolders = System.Convert.ToInt32(templatesPara[7]);
                    int permFileVers = System.Convert.ToInt32(templatesPara[8]);

                    resultH = WebsiteUtility.Instance.DocumentManagement.ChangeTemplatePermissionPerm(permid, memberTemplateId, member_id, membertype, startTime, expiredTime, permFiles, permFolders, permFileVers, permission, folderpermission);
                }
            }
            catch (Exception)
            {
                resultH = 1;
            }
            result["result"] = resultH;

        }

        protected void SetTemplatePermissionAll(Dictionary<string, object> result)
        {
            var strTemplate = (string)Context.Request.Form["strTemplatePermission"];   //前台传来一个用，分隔的字符串
            var str = (string)Context.Request.Form["strTemplatePermissionPerm"];  //前台传来一个以换行分隔的字符串

            string[] templatesParas = strTemplate.Split(',');

            string templateName = templatesParas[0].ToString();
            int ownerId = System.Convert.ToInt32(templatesParas[1]);


            int ownerType = System.Convert.ToInt32(templatesParas[2]);
            int tmId;
            int resultH = WebsiteUtility.Instance.DocumentManagement.CreateTemplatePermission(templateName, ownerType, ownerId, out tmId);


            string[] templatesPerm = str.Split('\n');
            for (int i = 0; i < templatesPerm.Length - 1; i++)
            {
                string[] templatesPara = templatesPerm[i].Split(',');

                int member_id = System.Convert.ToInt32(templatesPara[0]);
                int membertype = System.Convert.ToInt32(templatesPara[2]);
                int memberTemplateId = System.Convert.ToInt32(templatesPara[1]);


                int permission = 0;
                int folderpermission = 0;
                DateTime startTime;
                if (templatesPara[3] == "") startTime = DateTime.MinValue.Date;
                else startTime = System.Convert.ToDateTime(templatesPara[3]);
                DateTime expiredTime;
                if (templatesPara[4] == "") expiredTime = DateTime.MinValue.Date;
                else expiredTime = System.Convert.ToDateTime(templatesPara[4]);
                int permFiles = System.Convert.ToInt32(templatesPara[5]);
                int permFolders = System.Convert.ToInt32(templatesPara[6]);
                int permFileVers = System.Convert.ToInt32(templatesPara[7]);

                WebsiteUtility.Instance.DocumentManagement.CreateTemplatePermissionPerm(tmId, memberTemplateId, member_id, membertype, startTime, expiredTime, permFiles, permFolders, permFileVers, permission, folderpermission);
            }
            result["templateId"] = tmId;
            result["result"] = resultH;
        }

        protected List<IFolderViewMode> GetFolderViewModeList()
        {
            var token = GetTokenByCondition();
            List<IFolderViewMode> folderViewMode;
            WebsiteUtility.Instance.DocumentManagement.GetFolderViewModeList(token, out folderViewMode);

            return folderViewMode;
        }

        protected void GetFolderViewModeList_2(Dictionary<string, object> result)
        {
            var token = GetTokenByCondition();
            List<IFolderViewMode> folderViewMode;
            WebsiteUtility.Instance.DocumentManagement.GetFolderViewModeList(token, out folderViewMode);

            result["fileList"] = folderViewMode;
            result["totalCount"] = folderViewMode.Count;
        }

        protected void AddPermissionTemplate(Dictionary<string, object> result)
        {
            int resultH = 0;
            try
            {
                var templateName = (string)Context.Request.Form["templateName"];
                var typeValue = System.Convert.ToInt32((string)Context.Request.Form["typeValue"]);
                int ownerId = PageHelper.GetQueryStringValue("folderId", 0);

                int tmId;
                resultH = WebsiteUtility.Instance.DocumentManagement.CreateTemplatePermission(templateName, typeValue, ownerId, out tmId);
            }
            catch (Exception)
            {
                resultH = 1;
            }

            result["result"] = resultH;
        }

        protected void DeletePermissionTemplate(Dictionary<string, object> result)
        {
            var str = (string)Context.Request.Form["str"];
            string[] templatesParas = str.Split('\n');
            int resultH = 0;
            try
            {
                for (int i = 0; i < templatesParas.Length - 1; i++)
                {
                    string[] templatesPara = templatesParas[i].Split(',');
                    int templateId = System.Convert.ToInt32(templatesPara[0].ToString());
                    int typeValue = System.Convert.ToInt32(templatesPara[1].ToString());
                    resultH = WebsiteUtility.Instance.DocumentManagement.DeleteTemplatePermission(templateId);
                }
            }
            catch (Exception)
            {
                resultH = 1;
            }

            result["result"] = resultH;
        }

        protected void SavePermissionTemplatePerm(Dictionary<string, object> result)
        {
            int resultH = 0;
            try
            {
                var str = (string)Context.Request.Form["str"];
                string[] templatesParas = str.Split('\n');
                for (int i = 0; i < templatesParas.Length - 1; i++)
                {
                    string[] templatesPara = templatesParas[i].Split(',');
                    int isNew = System.Convert.ToInt32(templatesPara[6]);
                    int templateId = System.Convert.ToInt32(templatesPara[0]);
                    int member_id = System.Convert.ToInt32(templatesPara[1]);
                    int memberTemplate = System.Convert.ToInt32(templatesPara[2]);
                    int membertype = System.Convert.ToInt32(templatesPara[3]);

                    DateTime startTime;
                    if (templatesPara[4] == "") startTime = DateTime.MinValue.Date;
                    else startTime = System.Convert.ToDateTime(templatesPara[4]);
                    DateTime expiredTime;
                    if (templatesPara[5] == "") expiredTime = DateTime.MinValue.Date;
                    else expiredTime = System.Convert.ToDateTime(templatesPara[5]);
                    int permFiles = System.Convert.ToInt32(templatesPara[7]);
                    int permFolders = System.Convert.ToInt32(templatesPara[8]);
                    int permFileVers = System.Convert.ToInt32(templatesPara[9]);
                    int permCateId = System.Convert.ToInt32(templatesPara[10]);
                    int permFileAttachs = System.Convert.ToInt32(templatesPara[11]);
                    if (isNew == 1)
                    {
                        resultH += WebsiteUtility.Instance.DocumentManagement.CreateTemplatePermissionPerm(templateId, memberTemplate, member_id, membertype, startTime, expiredTime, permFiles, permFolders, permFileVers, permCateId, permFileAttachs);
                    }
                    else
                    {
                        resultH += WebsiteUtility.Instance.DocumentManagement.ChangeTemplatePermissionPerm(templateId, memberTemplate, member_id, membertype, startTime, expiredTime, permFiles, permFolders, permFileVers, permCateId, permFileAttachs);
                    }
                    result["templateId"] = templateId;
                }
            }
            catch (Exception)
            {
                resultH = 1;
            }
            result["result"] = resultH;
        }

        protected void UpdatePermissionTemplate(Dictionary<string, object> result)
        {
            var str = (string)Context.Request.Form["str"];

            string[] templatesParas = str.Split('\n');
            int resultH = 0;
            int ownerId = PageHelper.GetQueryStringValue("folderId", 0);
            try
            {
                for (int i = 0; i < templatesParas.Length - 1; i++)
                {
                    string[] templatesPara = templatesParas[i].Split(',');
                    int templateId = System.Convert.ToInt32(templatesPara[0]);
                    string templateName = templatesPara[1];
                    int ownerType = System.Convert.ToInt32(templatesPara[2]);

                    resultH = WebsiteUtility.Instance.DocumentManagement.ChangeTemplatePermission(templateId, templateName, ownerType, ownerId);
                }
            }
            catch (Exception)
            {
                resultH = 1;
            }

            result["result"] = resultH;
        }

        // 根据ID获取对应文件和文件夹的模板权限
        protected void GetPermTemplateAll(Dictionary<string, object> result)
        {
            int folderId = PageHelper.GetQueryStringValue("folderId", 0);
            List<IPermissionTemplate> PermissionTemplates;
            WebsiteUtility.Instance.DocumentManagement.GetTemplatePermissionByOwnerId(folderId, out PermissionTemplates);
            List<Dictionary<string, object>> lstTemplates = new List<Dictionary<string, object>>();
            if (PermissionTemplates.Count > 0)
            {
                foreach (IPermissionTemplate dic in PermissionTemplates)
                {
                    lstTemplates.Add(this.PermissionTemplateDict(dic));
                }

                result["dtPermTemplateAll"] = lstTemplates;
                result["result"] = 0;
            }
            else
            {
                result["result"] = 1;
            }
        }

        // 根据ID获取对应文件和文件夹可以分配的模板权限
        protected void GetPermTemplateListCanAssign(Dictionary<string, object> result)
        {
            List<Dictionary<string, object>> PermissionTemplateDicts = new List<Dictionary<string, object>>();
            List<IPermissionTemplate> PermissionTemplates;
            int folderId = PageHelper.GetFormValue("folderId", 0);
            WebsiteUtility.Instance.DocumentManagement.GetTemplatePermissionByOwnerId(folderId, out PermissionTemplates);
            if (PermissionTemplates.Count > 0)
            {
                foreach (IPermissionTemplate dic in PermissionTemplates)
                {
                    PermissionTemplateDicts.Add(this.PermissionTemplateDict(dic));
                }
            }

            WebsiteUtility.Instance.DocumentManagement.GetTemplatePermissionByOwnerId(0, out PermissionTemplates);
            if (PermissionTemplates.Count > 0)
            {
                foreach (IPermissionTemplate dic in PermissionTemplates)
                {
                    PermissionTemplateDicts.Add(this.PermissionTemplateDict(dic));
                }
            }

            result["templatePermission"] = PermissionTemplateDicts;
            result["result"] = 0;
        }

        protected Dictionary<string, object> PermissionTemplateDict(IPermissionTemplate permissionTemplate)
        {
            var templates = new Dictionary<string, object>();
            templates["template_ownerId"] = permissionTemplate.OwnerId;
            templates["template_ownerType"] = permissionTemplate.OwnerType;
            templates["template_id"] = permissionTemplate.TemplateId;
            templates["template_name"] = permissionTemplate.TemplateName;
            if (permissionTemplate.OwnerType == 1)
            {
                templates["template_ownerTypeName"] = "文件夹";
            }
            else
            {
                templates["template_ownerTypeName"] = "文件";
            }

            return templates;
        }

        #endregion


    }

}
