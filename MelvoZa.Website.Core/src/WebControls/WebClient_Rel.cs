/*
 * Handles related-file, relation-rule and checked-out-file requests for the web client, writing
 * each outcome into the caller's result dictionary. Many of the protected handlers follow one
 * pattern: read ids from the posted form, look up the master file with GetFileById under
 * GetTokenByCondition, call EDoc2FileManagement only when a file with a positive FileId comes
 * back, and store the service return code in result["result"]. GetRelatedFiles differs: it takes
 * the token directly, pages related files in memory and then checks the file's STRING and PROPERTY
 * relation rules, using GetSearchStr, ResolveXmlString and GetAllSearchStr to build a search
 * document. The checked-out-file handlers fetch lists from DocumentManagement and flatten each
 * file into a dictionary, sorting in memory, through the service, or paging through the service.
 */
using MelvoZa.Document;
using MelvoZa.PermCtrl.DocPerm;
using MelvoZa.Search;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Microsoft.Extensions.Primitives;
using System.Collections.Concurrent;
using MelvoZa.Package.Log;
using MelvoZa.Dto.Org;

namespace MelvoZa.Website.WebControls
{
    public partial class WebClient : RichClientControl
    {

        #region 相关文件
        /// <summary>
        /// 获取相关文件
        /// </summary>
        /// <param name="masterFile">当前文件</param>
        /// <param name="token">当前用户token</param>
        /// <param name="startNum">开始位置</param>
        /// <param name="pageSize">每页数量</param>
        /// <param name="endNum">结束位置</param>
        /// <param name="edoc2RelateFileList">返回的相关文件列表</param>
        /// <returns></returns>
        public int GetRelatedFiles(IEDoc2File masterFile, string token, int startNum, int pageSize, out int endNum, out List<IEDoc2RelateFileInfo> edoc2RelateFileList)
        {
            // C# requires out parameters to be assigned before any return, so the not-logged-in
            // exit still hands back endNum 0 and an empty list.
            endNum = 0;
            edoc2RelateFileList = new List<IEDoc2RelateFileInfo>();

            // An invalid or expired token returns 4; every other path returns result, which stays
            // 0.
            if (!WebsiteUtility.Instance.OrgnizationManagement.IsLogin(token))
            {
                return 4;
            }
            int result = 0;


            int totalCount;
            List<IEDoc2RelateFileInfo> relateFiles;
            // All relations are requested as one page of up to 99999 entries, and paging is then
            // done in memory by the loop below.
            WebsiteUtility.Instance.EDoc2FileManagement.GetRelatedFileList(token, 1, 99999, masterFile.FileId, out totalCount, out relateFiles);

            // When startNum is at or past the end of the related list, nothing is collected and
            // endNum simply echoes startNum.
            if (startNum < relateFiles.Count)
            {
                int index = 0;
                //按每页数量分页
                for (int i = startNum; i < relateFiles.Count; i++)
                {
                    // index counts every visited entry, deleted or not, so a page spans pageSize
                    // positions rather than pageSize returned files. Example: startNum 0, pageSize
                    // 3 and entries [a, deleted b, c, d] give the list a, c and endNum 2.
                    if (index == pageSize)
                    {
                        break;
                    }

                    // Deleted files are left out of the returned list, but the loop still advances
                    // past them.
                    if (!relateFiles[i].Edoc2File.IsDeleted)
                    {
                        edoc2RelateFileList.Add(relateFiles[i]);
                    }
                    // endNum holds the index of the last visited entry, so after a full page it is
                    // inclusive, not one past the end.
                    endNum = i;
                    index++;
                }


                //判断分页后所取值是否大于总数,以便确定公式知识的取值范围
                if (startNum + pageSize > relateFiles.Count)
                {
                    endNum = relateFiles.Count;
                }
            }
            else
            {
                endNum = startNum;
            }

            // Keeps the position reached by related-file paging so the rule branch below can fall
            // back to it.
            var currentEndindex = endNum;//保存当前位置

            // Rule-based matching is only considered when the requested window reaches beyond the
            // explicitly related files.
            if (startNum + pageSize > relateFiles.Count)
            {

                var keywordstart = 0;
                // keywordstart is the offset past the related list. Example: startNum 7 with Count
                // 5 gives 2; a startNum inside the list leaves it 0.
                if (startNum - relateFiles.Count >= 0)
                {
                    keywordstart = startNum - relateFiles.Count;
                }
                else
                {
                    var count = relateFiles.Count;
                }
                List<IEDoc2FileRelateRule> fileRelateRule = new List<IEDoc2FileRelateRule>();
                // Loads the master file's relation rules; the loop keeps only the last STRING rule
                // and the last PROPERTY rule it meets.
                WebsiteUtility.Instance.EDoc2FileManagement.GetFileRelationRule(token, masterFile.FileId, out fileRelateRule);
                string condition1 = string.Empty;
                string condition2 = string.Empty;
                foreach (IEDoc2FileRelateRule item in fileRelateRule)
                {
                    if (item.RuleType == (int)EnumFileRelationType.STRING)
                    {
                        condition1 = item.RuleContent;
                    }
                    else if (item.RuleType == (int)EnumFileRelationType.PROPERTY)
                    {
                        condition2 = item.RuleContent;
                    }
                }

                string strWhere = string.Empty;
                if (!string.IsNullOrEmpty(condition1))
                {
                    // A STRING rule becomes a full-text clause on the file content column.
                    // Example: content abc yields "  filecontent:(abc)", with two leading spaces
                    // from the format and the separator.
                    strWhere = GetSearchStr(" ", "FileContent", condition1);
                }

                if (!string.IsNullOrEmpty(condition2))
                {
                    // A PROPERTY rule holds XML; only the first extracted value is appended, and a
                    // null from a parse failure leaves strWhere unchanged.
                    string[] strXmlValues = ResolveXmlString(condition2);
                    if (strXmlValues != null)
                    {
                        strWhere += strXmlValues[0];
                    }
                }

                if (!string.IsNullOrEmpty(strWhere))
                {
                    // Wraps the combined condition in the XML search envelope as a QuickFile
                    // search with history False and sort default.
                    strWhere = GetAllSearchStr(strWhere, "QuickFile", "False", "default");
                    List<IEdoc2SearchResult> searchResultList = new List<IEdoc2SearchResult>();
                    // Example: Count 5, startNum 3, pageSize 4 gives endNum 5 and keywordstart 0,
                    // so endNum becomes 10. The else branch leaves endNum at the value saved in
                    // currentEndindex.
                    if (endNum != keywordstart)
                    {
                        endNum = endNum + relateFiles.Count;
                    }
                    else
                    {
                        endNum = currentEndindex;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// 公式知识搜索字符串拼接
        /// </summary>
        /// <param name="str1">and/or</param>
        /// <param name="str2">colname</param>
        /// <param name="str3">keyword</param>
        /// <returns></returns>
        private string GetSearchStr(string str1, string str2, string str3)
        {
            // Produces "<space><str1><lower-cased str2>:(<str3>)". Only the column name is
            // lower-cased; the keyword is inserted as given.
            return String.Format(" {0}{1}:({2})", str1, str2.ToLower(), str3);
        }

        /// <summary>
        /// 组合全文搜索和左边树的搜索
        /// </summary>
        /// <param name="str1"></param>
        /// <param name="str2"></param>
        /// <param name="str3"></param>
        /// <param name="str4"></param>
        /// <returns></returns>
        private string GetAllSearchStr(string str1, string str2, string str3, string str4)
        {
            // str1 sits inside a CDATA section, so characters such as < and & in the query need no
            // XML escaping; the other three values are inserted as element text without escaping.
            return String.Format("<?xml version=\"1.0\" encoding=\"utf-8\"?><Search><SearchCondition><SearchString><![CDATA[{0}]]></SearchString><SearchType>{1}</SearchType><SearchHistory>{2}</SearchHistory><SearchSort>{3}</SearchSort></SearchCondition></Search>", str1, str2, str3, str4);
        }

        /// <summary>
        /// 处理xml字符
        /// </summary>
        /// <param name="strXml">xml字符串</param>
        /// <returns></returns>
        private string[] ResolveXmlString(string strXml)
        {
            // Any exception returns null, including malformed XML and a document with no Search
            // element, where indexing the empty node list yields null and FirstChild then throws.
            try
            {
                List<string> valueList = new List<string>();
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(strXml);

                XmlNode node = xmlDoc.GetElementsByTagName("Search")[0].FirstChild;
                // Collects the inner text of each child of the first node under Search, in
                // document order.
                for (int i = 0; i < node.ChildNodes.Count; i++)
                {
                    valueList.Add(node.ChildNodes[i].InnerText);
                }

                //返回查询条件字符串
                return valueList.ToArray(); ;
            }
            catch
            {
                return null;
            }
        }
        #endregion


        #region 文件相关文件
        /// <summary>
        /// file相关文件
        /// </summary>
        /// <param name="result"></param>
        protected void GetByRelationFile(Dictionary<string, object> result)
        {
            // Convert.ToInt32 yields 0 for a missing form value and throws FormatException for
            // non-numeric text.
            int fileId = Convert.ToInt32(Context.Request.Form["fileId"]);
            // startNum here is a 1-based page number, unlike the index in GetRelatedFiles.
            int startNum = Convert.ToInt32(Context.Request.Form["startNum"]); // （第几页）转换成startNum（表中的。。）
            int pageSize = Convert.ToInt32(Context.Request.Form["pageSize"]);

            IEDoc2File file = null;
            int ret = WebsiteUtility.Instance.DocumentManagement.GetFileById(GetTokenByCondition(), fileId, out file);
            if (file!=null && file.FileId > 0)
            {
                int totalCount = 0;
                List<Dictionary<string, object>> relateFileList = new List<Dictionary<string, object>>();
                List<IEDoc2RelateFileInfo> fileList = new List<IEDoc2RelateFileInfo>();
                // Up to 9999 related entries are fetched from page 1 and paged in memory just
                // below.
                ret = WebsiteUtility.Instance.EDoc2FileManagement.GetByRelatedFiles(GetTokenByCondition(), 1, 9999, fileId, out totalCount, out fileList);
                // Example: startNum 3 and pageSize 10 give skip 20, so entries 21 to 30 are
                // returned.
                int skip = (startNum - 1) * pageSize;
                // Skip and Take past the end produce an empty page, not an error.
                List<IEDoc2RelateFileInfo> relateFiles = fileList.Skip(skip).Take(pageSize).ToList();
                if (ret == 0)
                {
                    // The signed-in user's id feeds the permission check made for each related
                    // file.
                    var currentUserId = WebsiteUtility.Instance.EDoc2Managers.SignedInUserManager.GetSignedInUserId(GetTokenByCondition());
                    foreach (IEDoc2RelateFileInfo relateFileInfo in relateFiles)
                    {
                        int permissions;
                        // permissions comes back as a bitmask that is tested against individual
                        // EnumPermission flags below.
                        WebsiteUtility.Instance.EDoc2FileManagement.CalculatePermission(currentUserId, relateFileInfo.Edoc2File, out permissions, "");

                        Dictionary<string, object> relateFile = GetFileDict(relateFileInfo.Edoc2File, GetTokenByCondition());

                        relateFile["relateMode"] = relateFileInfo.RelateMode;
                        // Creation time is sent as a 24-hour "yyyy-MM-dd HH:mm:ss" string.
                        relateFile["createTime"] = relateFileInfo.Edoc2File.FileCreateTime.ToString("yyyy-MM-dd HH:mm:ss");

                        // Each flag defaults to false and becomes true only when its bit is set.
                        relateFile["ispreview"] = false;
                        relateFile["isdownload"] = false;
                        relateFile["isdeleteFile"] = false;

                        if ((permissions & (int)EnumPermission.Preview) > 0)
                        {
                            relateFile["ispreview"] = true;
                        }
                        if ((permissions & (int)EnumPermission.DownLoad) > 0)
                        {
                            relateFile["isdownload"] = true;
                        }
                        if ((permissions & (int)EnumPermission.DeleteFile) > 0)
                        {
                            relateFile["isdeleteFile"] = true;
                        }

                        relateFileList.Add(relateFile);
                    }
                }
                // These keys are written only when the master file exists; result["result"] is
                // written on every path.
                result["relateFile"] = relateFileList;
                // The total reported is the count of fetched entries, not the totalCount value
                // returned by the service.
                result["totalCount"] = fileList.Count;
            }
            result["result"] = ret;
        }
        #endregion

        #region 删除相应关系文件
        /// <summary>
        /// 删除相应关系文件
        /// </summary>
        /// <param name="result"></param>
        protected void DeleteRelationFile(Dictionary<string, object> result)
        {
            int fileId = Convert.ToInt32(Context.Request.Form["fileId"]);
            int relatedFileId = Convert.ToInt32(Context.Request.Form["relatedFileId"]);

            IEDoc2File file = null;
            // If the master file is not found, the lookup's return code is what the caller
            // receives.
            int ret = WebsiteUtility.Instance.DocumentManagement.GetFileById(GetTokenByCondition(), fileId, out file);
            if (file!=null && file.FileId > 0)
            {
                // The related file id goes first and the master file id second.
                ret = WebsiteUtility.Instance.EDoc2FileManagement.RemoveRelationship(GetTokenByCondition(), relatedFileId, fileId);
            }
            result["result"] = ret;
        }
        #endregion

        #region 创建相关文件关系
        /// <summary>
        /// 创建相关文件关系
        /// </summary>
        /// <param name="result"></param>
        protected void CreateRelationFile(Dictionary<string, object> result)
        {
            int fileId = Convert.ToInt32(Context.Request.Form["fileId"]);
            // The related ids are passed as the raw form string, with no parsing here.
            string relatedFileIds = Context.Request.Form["relatedFileIds"];
            IEDoc2File file = null;
            int ret = WebsiteUtility.Instance.DocumentManagement.GetFileById(GetTokenByCondition(), fileId, out file);
            if (file!=null && file.FileId > 0)
            {
                // Relation mode 1 is used and no token is passed to this call.
                ret = WebsiteUtility.Instance.EDoc2FileManagement.CreateRelationshipFile(relatedFileIds, 1, fileId);
            }

            result["result"] = ret;
        }
        #endregion

        #region 创建相关文件关系

        /// <summary>
        /// Relates the same relatedFileIds to each master file in a comma-separated fileId list.
        /// </summary>
        protected void CreateRelationFilelist(Dictionary<string, object> result)
        {
            string fileId = Context.Request.Form["fileId"];
            string relatedFileIds = Context.Request.Form["relatedFileIds"];
            // A missing fileId form value leaves fileId null, so Split throws before any work is
            // done.
            var fileidlist = fileId.Split(","); //切割成数组
            var ret = 0;
            //循环批量关联相关文件
            for (int i = 0; i < fileidlist.Length; i++)
            {
                IEDoc2File file = null;
                // Each piece must be numeric; a non-numeric piece throws FormatException and stops
                // the batch partway.
                int fileid = Convert.ToInt32(fileidlist[i]);
                ret = WebsiteUtility.Instance.DocumentManagement.GetFileById(GetTokenByCondition(), fileid, out file);
                if (file != null && file.FileId > 0)
                {
                    // ret is overwritten on every pass, so only the last file's return code
                    // reaches result["result"].
                    ret = WebsiteUtility.Instance.EDoc2FileManagement.CreateRelationshipFile(relatedFileIds, 1, fileid);
                }
            }

            result["result"] = ret;
        }

        #region 自动匹配创建相关文件关系
        /// <summary>
        /// 自动匹配相关文件
        /// </summary>
        /// <param name="result"></param>
        protected void CreateRelationFiles (Dictionary<string, object> result)
        {
            int fileId = Convert.ToInt32(Context.Request.Form["fileId"]);
            // relatedFile is expected as "key,value;key,value"; each pair becomes one Hashtable
            // entry.
            string str2 = Context.Request.Form["relatedFile"];
            Hashtable relatedFiles = new Hashtable();
            IEDoc2File file = null;
            int ret = WebsiteUtility.Instance.DocumentManagement.GetFileById(GetTokenByCondition(), fileId, out file);
            if (file != null && file.FileId > 0)
            {
                string[] strArray = str2.Split(new char[] { ';' });
                for (int i = 0; i < strArray.Length; i++)
                {
                    // Empty segments, such as the one after a trailing ';', are skipped.
                    if (!(strArray[i] == ""))
                    {
                        string[] strArrays = strArray[i].Split(new char[] { ',' });
                        // A repeated key overwrites the earlier value. A segment with no comma
                        // makes strArrays[1] throw IndexOutOfRangeException.
                        relatedFiles[strArrays[0]] = strArrays[1];
                    }
                }
                ret = WebsiteUtility.Instance.EDoc2FileManagement.CreateRelattionFile(relatedFiles, fileId);
            }
            result["result"] = ret;
        }
        #endregion
        #endregion

        #region 获取文件关联规则
        /// <summary>
        /// 获取文件关联规则
        /// </summary>
        /// <param name="result"></param>
        protected void GetFileRelationRule(Dictionary<string, object> result)
        {
            int fileId = Convert.ToInt32(Context.Request.Form["fileId"]);
            IEDoc2File file = null;
            int ret = WebsiteUtility.Instance.DocumentManagement.GetFileById(GetTokenByCondition(), fileId, out file);
            if (file!=null && file.FileId > 0)
            {
                List<IEDoc2FileRelateRule> lstRule = new List<IEDoc2FileRelateRule>();
                ret = WebsiteUtility.Instance.EDoc2FileManagement.GetFileRelationRule(GetTokenByCondition(), fileId, out lstRule);
                List<Dictionary<string, object>> fileRelateRule = new List<Dictionary<string, object>>();
                // Each rule is flattened to fileId, ruleContent and ruleType for the client.
                foreach (IEDoc2FileRelateRule rule in lstRule)
                {
                    Dictionary<string, object> currentRule = new Dictionary<string, object>();
                    currentRule["fileId"] = rule.FileId;
                    currentRule["ruleContent"] = rule.RuleContent;
                    currentRule["ruleType"] = rule.RuleType;
                    fileRelateRule.Add(currentRule);
                }
                result["fileRelateRule"] = fileRelateRule;
            }
            result["result"] = ret;
        }
        #endregion
        #region 删除文件关联规则
        /// <summary>
        /// 删除文件关联规则
        /// </summary>
        /// <param name="result"></param>
        protected void DeleteFileRelationRule(Dictionary<string, object> result)
        {
            int fileId = Convert.ToInt32(Context.Request.Form["fileId"]);
            IEDoc2File file = null;
            int ret = WebsiteUtility.Instance.DocumentManagement.GetFileById(GetTokenByCondition(), fileId, out file);
            if (file!=null && file.FileId > 0)
            {
                // Both rule kinds are removed in a single call, so a STRING or PROPERTY rule
                // cannot be deleted alone here.
                int[] rulerType = new int[2];
                rulerType[0] = (int)EnumFileRelationType.STRING;
                rulerType[1] = (int)EnumFileRelationType.PROPERTY;
                ret = WebsiteUtility.Instance.EDoc2FileManagement.DeleteFileRelationRule(GetTokenByCondition(), fileId, rulerType);
            }
            result["result"] = ret;
        }
        #endregion
        #region 保存文件关联规则
        /// <summary>
        /// 保存文件关联规则
        /// </summary>
        /// <param name="result"></param>
        protected void SaveFileRelationRule(Dictionary<string, object> result)
        {
            int fileId = Convert.ToInt32(Context.Request.Form["fileId"]);
            int ruleType = Convert.ToInt32(Context.Request.Form["ruleType"]);
            string ruleContent = Context.Request.Form["ruleContent"];
            IEDoc2File file = null;
            int ret = WebsiteUtility.Instance.DocumentManagement.GetFileById(GetTokenByCondition(), fileId, out file);
            if (file!=null && file.FileId > 0)
            {
                // The rule is built directly from the posted ruleType and ruleContent, with no
                // check on the type value.
                IEDoc2FileRelateRule fileRelateRule = new EDoc2FileRelateRule(fileId, ruleType, ruleContent);
                ret = WebsiteUtility.Instance.EDoc2FileManagement.SaveFileRelationRule(GetTokenByCondition(), fileId, fileRelateRule);
            }
            result["result"] = ret;
        }
        #endregion

        /// <summary>
        /// 判断文件关联关系是否存在
        /// </summary>
        /// <param name="result"></param>
        protected void IsExistRelation(Dictionary<string, object> result)
        {
            bool isExist = false;
            // "file" defaults to an empty string, so the key is present even when no ids are
            // posted.
            result["file"] = "";
            string fileIds = Context.Request.Form["fileIds"].ToString() ?? "";
            if (!string.IsNullOrEmpty(fileIds))
            {
                IEDoc2File master = null;
                // The first id in the comma list is treated as the master file, and its simple
                // dictionary is returned.
                WebsiteUtility.Instance.DocumentManagement.GetFileById(GetTokenByCondition(), Convert.ToInt32(fileIds.Split(',')[0]), out master);
                result["file"] = GetFileDictSimple(master);
                // Existence is checked for the whole id list in one service call.
                isExist = WebsiteUtility.Instance.EDoc2FileManagement.IsExistRelation(GetTokenByCondition(), fileIds);
            }
            // The boolean is sent as the lower-case string "true" or "false", not as a bool.
            result["result"] = isExist.ToString().ToLower();
        }

        #region 根据关联文件ids取对应文件的值
        /// <summary>
        /// 根据关联文件ids取对应文件的值
        /// </summary>
        /// <param name="result"></param>
        protected void GetRelationFileByFileIds(Dictionary<string, object> result)
        {
            // -1 is reported when no ids are posted; otherwise the service return code is used.
            int ret = -1;
            string fileIds = Context.Request.Form["fileIds"].ToString() ?? "";
            if (!string.IsNullOrEmpty(fileIds))
            {
                IEDoc2File master = null;
                WebsiteUtility.Instance.DocumentManagement.GetFileById(GetTokenByCondition(), Convert.ToInt32(fileIds.Split(',')[0]), out master);
                List<IEDoc2File> files = null;
                ret = WebsiteUtility.Instance.EDoc2FileManagement.GetRelationFileByFileIds(GetTokenByCondition(), fileIds, out files);
                List<Dictionary<string, object>> fileList = new List<Dictionary<string, object>>();
                // Only id and name are returned for each related file.
                foreach (IEDoc2File file in files)
                {
                    Dictionary<string, object> currentFile = new Dictionary<string, object>();
                    currentFile["fileId"] = file.FileId;
                    currentFile["fileName"] = file.FileName;
                    fileList.Add(currentFile);
                }
                result["fileList"] = fileList;
            }
            result["result"] = ret;
        }
        #endregion

        #region 获取待签入文件列表

        /// <summary>
        /// 获取待签入文件列表
        /// </summary>
        /// <param name="result"></param>
        protected void GetPendingCheckinFiles(Dictionary<string, object> result)
        {
            List<IEDoc2File> fileList = null;
            var sortField = Context.Request.Form["sortField"]; //排序的字段
            // sortDesc defaults to false when the form omits it.
            var sortDesc = Convert.ToBoolean(PageHelper.GetFormValue("sortDesc", false).ToString()); //是否降序

            WebsiteUtility.Instance.DocumentManagement.GetAllCheckedoutFile(GetTokenByCondition(), out fileList);

            List<Dictionary<string, object>> files = new List<Dictionary<string, object>>();
            if (fileList != null)
            {
                // Folders are removed so that only files are listed as pending check-in.
                fileList = fileList.Where(x => x.FileType != (int)EnumFileType.Folder).ToList();
                #region 获取排序字段
                if (!string.IsNullOrEmpty(sortField))
                {
                    // An empty or unrecognized sortField keeps the order returned by the service.
                    switch (sortField)
                    {
                        case "name":
                            if (sortDesc)
                            {
                                fileList = fileList.OrderByDescending(a => a.FileName).ToList();
                            }
                            else
                            {
                                fileList = fileList.OrderBy(a => a.FileName).ToList();
                            }
                            break;
                        case "time":
                            if (sortDesc)
                            {
                                fileList = fileList.OrderByDescending(a => a.FileArchiveTime).ToList();
                            }
                            else
                            {
                                fileList = fileList.OrderBy(a => a.FileArchiveTime).ToList();
                            }
                            break;
                        case "ver":
                            if (sortDesc)
                            {
                                // Versions sort as strings, so ascending order puts "10.0" before
                                // "9.0".
                                fileList = fileList.OrderByDescending(a => a.FileLastVerNumStr).ToList();
                            }
                            else
                            {
                                fileList = fileList.OrderBy(a => a.FileLastVerNumStr).ToList();
                            }
                            break;
                        case "size":
                            if (sortDesc)
                            {
                                fileList = fileList.OrderByDescending(a => a.FileLastSize).ToList();
                            }
                            else
                            {
                                fileList = fileList.OrderBy(a => a.FileLastSize).ToList();
                            }
                            break;
                    }
                }
                #endregion

                foreach (IEDoc2File file in fileList)
                {
                    files.Add(GetFileDict(file, GetTokenByCondition()));
                }
            }
            result["files"] = files;
        }
        #endregion
        #region 获取待签入文件列表排序

        /// <summary>
        /// 获取待签入文件列表
        /// </summary>
        /// <param name="result"></param>
        protected void GetPendingCheckinFilesSort(Dictionary<string, object> result)
        {
            bool sortDesc=Convert.ToBoolean(Context.Request.Form["sortDesc"]);
            string sortField=Context.Request.Form["sortField"];
            List<IEDoc2File> fileList = null;
            // Sorting is delegated to the service overload, and folders are not filtered out here.
            WebsiteUtility.Instance.DocumentManagement.GetAllCheckedoutFile(GetTokenByCondition(),sortField,sortDesc, out fileList);
            
            List<Dictionary<string, object>> files = new List<Dictionary<string, object>>();
            if (fileList != null)
            {
                foreach (IEDoc2File file in fileList)
                {
                    files.Add(GetFileDict(file, GetTokenByCondition()));
                 }
            }
            result["files"] = files;
        }
        #endregion


        #region 获取所有失出文件列表（管理员）V3.3

        protected void GetAllAdminCheckoutFile(Dictionary<string, object> result)
        {
            var pageNum = Convert.ToInt32(Context.Request.Form["pageNum"]);
            var pageSize = Convert.ToInt32(Context.Request.Form["pageSize"]);
            int totalCount;
            List<IEDoc2File> fileList;
            // Paging is done by the service; pageNum and pageSize are passed through unchanged.
            WebsiteUtility.Instance.DocumentManagement.GetAllAdminCheckoutFile(GetTokenByCondition(), pageNum, pageSize, out totalCount, out fileList);

            List<Dictionary<string, object>> files = new List<Dictionary<string, object>>();
            if (fileList != null)
            {
                foreach (IEDoc2File file in fileList)
                {
                    Dictionary<string, object> fileDict = new Dictionary<string, object>();
                    fileDict["type"] = (int)EnumFileType.File;
                    fileDict["id"] = file.FileId;
                    fileDict["name"] = file.FileName;
                    // A file with no current version id (0) reports its last size; otherwise it
                    // reports its current size.
                    if (file.FileCurVerId == 0)
                    {
                        fileDict["size"] = file.FileLastSize;
                    }
                    else
                    {
                        fileDict["size"] = file.FileCurSize;
                    }
                    fileDict["code"] = file.FileCurCode;
                    fileDict["modifyTime"] = file.FileModifyTime;
                    // The check-out time shown to the client is the file's archive time.
                    fileDict["checkOutTime"] = file.FileArchiveTime;
                    fileDict["editorId"] = file.FileModifyOperator;
                    fileDict["editorName"] = file.FileModifyOperatorName;
                    fileDict["createTime"] = file.FileCreateTime;
                    var fileopId = file.FileCreateOperator;
                    fileDict["creatorId"] = fileopId;
                    fileDict["creatorName"] = file.FileCreateOperatorName;
                    fileDict["securityLevel"] = file.SecurityLevelId;
                    fileDict["currentOperator"] = file.FileCurrentOperatorName;
                    fileDict["currentOperatorId"] = file.FileCurrentOperatorId;
                    fileDict["curVerId"] = file.FileCurVerId;
                    fileDict["lastVerId"] = file.FileLastVerId;
                    fileDict["curVerNumStr"] = file.FileCurVerNumStr;
                    fileDict["lastVerNumStr"] = file.FileLastVerNumStr;
                    fileDict["state"] = file.FileState;
                    fileDict["remark"] = file.FileCurRemark;
                    fileDict["parentFolderId"] = file.ParentFolderId;
                    // The displayed path is built by Processingpath from the raw path and the
                    // creator's id.
                    fileDict["path"] = Processingpath(file.FilePath, fileopId);
                    fileDict["incId"] = file.IncId;
                    files.Add(fileDict);
                }
            }
            result["files"] = files;
            result["totalCount"] = totalCount;

        }

        protected void GetAllAdminCheckoutFileByQuery(Dictionary<string, object> result)
        {
            var pageNum = Convert.ToInt32(Context.Request.Form["pageNum"]);
            var pageSize = Convert.ToInt32(Context.Request.Form["pageSize"]);
            var fileName = Context.Request.Form["fileName"];
            var lockerId = -1;
            // A missing or non-numeric lockerId falls back to -1.
            if (!int.TryParse(Context.Request.Form["lockerId"], out lockerId))
            {
                lockerId = -1;
            }
            var startDate = Context.Request.Form["startDate"];
            var endDate = Context.Request.Form["endDate"];
            var sortType = Context.Request.Form["sortType"];
            var sortDesc = Convert.ToBoolean(Context.Request.Form["sortDesc"]);
            DateTime StartDate;
            // A missing start date means no lower bound (DateTime.MinValue's date); unparsable
            // text throws FormatException.
            if (string.IsNullOrEmpty(startDate))
                StartDate = DateTime.MinValue.Date;
            else
                StartDate = Convert.ToDateTime(startDate);
            DateTime EndDate;
            // A missing end date means no upper bound (DateTime.MaxValue's date).
            if (string.IsNullOrEmpty(endDate))
                EndDate = DateTime.MaxValue.Date;
            else
                EndDate = Convert.ToDateTime(endDate);
            int totalCount = 0;
            List<IEDoc2File> fileList;
            // totalCount is passed by ref so the service can fill in the unpaged match count.
            int ret = WebsiteUtility.Instance.DocumentManagement.GetAllAdminCheckoutFile(GetTokenByCondition(), pageNum, pageSize, ref totalCount, lockerId, fileName, sortType, sortDesc, StartDate, EndDate, out fileList);
            List<Dictionary<string, object>> files = new List<Dictionary<string, object>>();
            if (fileList != null && fileList.Count > 0)
            {
                // User details are fetched in one batch for all current operators on the page
                // rather than one call per file.
                var userDict = OrgServiceFactory.UserService.GetBasicInfos(fileList.Select(x => x.FileCurrentOperatorId).ToList());
                foreach (IEDoc2File file in fileList)
                {
                    Dictionary<string, object> fileDict = new Dictionary<string, object>();
                    fileDict["type"] = (int)EnumFileType.File;
                    fileDict["id"] = file.FileId;
                    fileDict["name"] = file.FileName;
                    //为V3添加（新旧系统一致）
                    if (file.FileCurVerId == 0)
                    {
                        fileDict["size"] = file.FileLastSize;
                    }
                    else
                    {
                        fileDict["size"] = file.FileCurSize;
                    }
                    fileDict["code"] = file.FileCurCode;
                    fileDict["modifyTime"] = file.FileModifyTime;
                    fileDict["checkOutTime"] = file.FileArchiveTime;
                    fileDict["editorId"] = file.FileModifyOperator;
                    fileDict["editorName"] = file.FileModifyOperatorName;
                    fileDict["createTime"] = file.FileCreateTime;
                    var fileopId = file.FileCreateOperator;
                    fileDict["creatorId"] = fileopId;
                    fileDict["creatorName"] = file.FileCreateOperatorName;
                    fileDict["securityLevel"] = file.SecurityLevelId;
                    // A known operator is shown as "Name (Account)"; otherwise the name stored on
                    // the file is used.
                    if(userDict.TryGetValue(file.FileCurrentOperatorId, out BasicInfo userObj))
                    {
                        fileDict["currentOperator"] = userObj.Name + " (" + userObj.Account + ")";
                    }
                    else
                    {
                        fileDict["currentOperator"] = file.FileCurrentOperatorName;
                    }
                    fileDict["currentOperatorId"] = file.FileCurrentOperatorId;
                    fileDict["curVerId"] = file.FileCurVerId;
                    fileDict["lastVerId"] = file.FileLastVerId;
                    fileDict["curVerNumStr"] = file.FileCurVerNumStr;
                    fileDict["lastVerNumStr"] = file.FileLastVerNumStr;
                    fileDict["state"] = file.FileState;
                    // This handler reports FileRemark, whereas GetAllAdminCheckoutFile reports
                    // FileCurRemark.
                    fileDict["remark"] = file.FileRemark;
                    fileDict["parentFolderId"] = file.ParentFolderId;
                    fileDict["path"] = Processingpath(file.FilePath, fileopId);
                    // curpath carries the raw FilePath next to the processed path.
                    fileDict["curpath"] = file.FilePath;       //为V3添加（新旧系统一致）
                    fileDict["incId"] = file.IncId;
                    files.Add(fileDict);
                }
            }
            // ret and totalCount are reported even when the page is empty.
            result["result"] = ret;
            result["files"] = files;
            result["totalCount"] = totalCount;
        }

        #endregion
    }
}
