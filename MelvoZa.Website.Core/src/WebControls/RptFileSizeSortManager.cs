namespace MelvoZa.Website.WebControls
{
    using MelvoZa.Document;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using MelvoZa.Data;

    /// <summary>
    /// 文件大小排序报表
    /// </summary>
    public class RptFileSizeSortManager : RichClientControl
    {
        /// <summary>
        /// 获取文件大小排序数据
        /// </summary>
        /// <param name="result"></param>
        public void GetAllRptFileSizeSort(Dictionary<string, object> result)
        {
            int pageNum = Convert.ToInt32(this.Context.Request.Form["pageNum"]);
            int pageSize = Convert.ToInt32(this.Context.Request.Form["pageSize"]);
            string minisize = Convert.ToString(this.Context.Request.Form["miniSize"]);
            string maxsize = Convert.ToString(this.Context.Request.Form["maxSize"]);
            string fileName = this.Context.Request.Form["fileName"];
            long maxvalue = long.MaxValue;
            string strsearch = "";
            string strsearchsort = "filesize";
            if (fileName == "")//当文件名为空时
            {
                if ((minisize == "" && maxsize == "") || (minisize == "0" && maxsize == "maxValue"))
                {
                    maxsize = maxvalue.ToString();
                    if (WebsiteUtility.InstanceConfig.SearchType == (int)SearchTypeEnum.LUCENE)
                    {
                        strsearchsort = "FileVerSize";
                        strsearch += GetSearchStr("+", "FileVerSize", "[ " + (minisize == "" ? "0" : minisize) + " TO " + maxsize + "]");
                    }
                    else if (WebsiteUtility.InstanceConfig.SearchType == (int)SearchTypeEnum.SQLSERVER)
                    {
                        if (minisize == "")
                        {
                            minisize = "0";
                        }
                        strsearchsort = "FileVerSize";

                        strsearch += " and FileVerSize >=" + minisize;
                    }
                    else if (WebsiteUtility.InstanceConfig.SearchType == (int)SearchTypeEnum.LUCENENET)
                    {
                        strsearch += GetSearchStr("+", "filesize", "[ " + (minisize == "" ? "0" : minisize) + " TO " + maxsize + "]");
                        strsearchsort = "filesize desc";
                    }
                    strsearch = GetAllSearchStr(strsearch, "File", "False", strsearchsort);
                }
                else
                {
                    if (maxsize == "maxValue")
                    {
                        maxsize = maxvalue.ToString();
                    }
                    if (fileName != "")
                    {
                        strsearch = GetSearchStr("+", WebsiteUtility.InstanceConfig.SearchType == (int)SearchTypeEnum.LUCENENET ? "filename" : "FileName", fileName);
                    }
                    if (WebsiteUtility.InstanceConfig.SearchType == (int)SearchTypeEnum.LUCENE)
                    {
                        strsearchsort = "FileVerSize";
                        strsearch += GetSearchStr("+", "FileVerSize", "[ " + minisize + " TO " + maxsize + "]");
                    }
                    else if (WebsiteUtility.InstanceConfig.SearchType == (int)SearchTypeEnum.SQLSERVER)
                    {
                        strsearch += " and FileVerSize >=" + ToSqlNumber(minisize, "0");
                        if (maxsize != maxvalue.ToString())
                        {
                            strsearch += " and FileVerSize <= " + ToSqlNumber(maxsize, maxvalue.ToString());
                        }
                        strsearchsort = "FileVerSize";
                    }
                    else if (WebsiteUtility.InstanceConfig.SearchType == (int)SearchTypeEnum.LUCENENET)
                    {
                        strsearch += GetSearchStr("+", "filesize", "[ " + minisize + " TO " + maxsize + "]");
                        strsearchsort = "filesize desc";
                    }
                    strsearch = GetAllSearchStr(strsearch, "File", "False", strsearchsort);
                }
            }
            else
            {
                if (maxsize == "maxValue")
                {
                    maxsize = maxvalue.ToString();
                }
                if (fileName != "")
                {
                    strsearch = GetSearchStr("+", WebsiteUtility.InstanceConfig.SearchType == (int)SearchTypeEnum.LUCENENET ? "filename" : "FileName", fileName);
                }
                if (WebsiteUtility.InstanceConfig.SearchType == (int)SearchTypeEnum.LUCENE)
                {
                    strsearchsort = "FileVerSize";
                    strsearch += GetSearchStr("+", "FileVerSize", "[ " + minisize + " TO " + maxsize + "]");
                }
                else if (WebsiteUtility.InstanceConfig.SearchType == (int)SearchTypeEnum.SQLSERVER)
                {
                    strsearch += " and FileVerSize >=" + ToSqlNumber(minisize, "0");
                    if (maxsize != maxvalue.ToString())
                    {
                        strsearch += " and FileVerSize <= " + ToSqlNumber(maxsize, maxvalue.ToString());
                    }
                    strsearchsort = "FileVerSize";
                }
                else if (WebsiteUtility.InstanceConfig.SearchType == (int)SearchTypeEnum.LUCENENET)
                {
                    strsearch += GetSearchStr("+", "filesize", "[ " + minisize + " TO " + maxsize + "]");
                    strsearchsort = "filesize desc";
                }
                strsearch = GetAllSearchStr(strsearch, "File", "False", strsearchsort);
            }

            int totalcount = 0;
            int count = 0;
            List<Dictionary<string, object>> files = new List<Dictionary<string, object>>();
            Dictionary<string, object> info;
            List<IEDoc2File> list = new List<IEDoc2File>();
            if (!string.IsNullOrEmpty(strsearch))
            {
                count = WebsiteUtility.Instance.DocumentManagement.GetAllRptFileSizeSort(WebsiteUtility.CurrentUserToken,
                                                                     pageNum, pageSize, strsearch, ref totalcount,
                                                                     ref list);
            }
            var allfiles = list.Select(x => x.FileCreateOperator).Distinct().ToList();
            ConcurrentDictionary<int,MelvoZa.Dto.Org.BasicInfo> basicInfos = OrgServiceFactory.UserService.GetBasicInfos(allfiles);
            foreach (MelvoZa.Document.IEDoc2File temp in list)
            {
                info = new Dictionary<string, object>();
                info["fileId"] = temp.FileId;
                info["fileName"] = temp.FileName;
                MelvoZa.Dto.Org.BasicInfo data;
                if (basicInfos.TryGetValue(temp.FileCreateOperator, out data))
                {
                    info["fileCreateOperator"] = data.Name + "(" + data.Account + ")";
                }
                else
                {
                    info["fileCreateOperator"] = "";
                }
                string filepath;
                WebsiteUtility.Instance.EDoc2FileManagement.GetFileNamePath(temp.FilePath, out filepath);
                info["filePath"] = Processingpath(filepath);
                if (temp.FileLastVerNumStr == "0.1")
                info["fileTotalSize"] = temp.FileLastSize;
                else
                info["fileTotalSize"] = temp.FileCurSize;
                files.Add(info);
            }
            result["result"] = count;
            result["fileList"] = files;
            result["totalCount"] = totalcount;
        }

        /// <summary>
        /// 转换为数值串
        /// </summary>
        /// <param name="value"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        private static string ToSqlNumber(string value, string defaultValue)
        {
            long number;
            return long.TryParse(value, out number) ? number.ToString() : defaultValue;
        }

        /// <summary>
        /// 获取搜索串
        /// </summary>
        /// <param name="relation"></param>
        /// <param name="searchTerm"></param>
        /// <param name="searchValue"></param>
        /// <returns></returns>
        private string GetSearchStr(string relation, string searchTerm, string searchValue)
        {
            string str = "";
            if (WebsiteUtility.InstanceConfig.SearchType == (int)SearchTypeEnum.LUCENE ||
                WebsiteUtility.InstanceConfig.SearchType == (int)SearchTypeEnum.LUCENENET)
            {
                str = " " + relation + searchTerm + ":(" + searchValue + ")";
            }
            else if (WebsiteUtility.InstanceConfig.SearchType == (int)SearchTypeEnum.SQLSERVER)
            {
                if (relation == "+")
                {
                    relation = " and ";
                }
                else if (relation == "-")
                {
                    relation = " not ";
                }
                else
                {
                    relation = " or ";
                }
                if (searchTerm == "FilePath" || searchTerm == "FolderPath")
                {
                    searchValue = "%\\\\" + searchValue + "\\\\%";//兼容Like,涉及通配符=+_@#$%^&*()|
                }
                str = relation + searchTerm + "=" + searchValue;
            }
            return str;
        }

        /// <summary>
        /// 获取全文搜索串
        /// </summary>
        /// <param name="str1"></param>
        /// <param name="str2"></param>
        /// <param name="str3"></param>
        /// <param name="str4"></param>
        /// <returns></returns>
        private string GetAllSearchStr(string str1, string str2, string str3, string str4)
        {
            String searchSql = "<?xml version=\"1.0\" encoding=\"utf-8\"?><Search><SearchCondition><SearchString><![CDATA[" +
                        str1 +
                        "]]></SearchString><SearchType>" + str2 + "</SearchType><SearchHistory>" + str3 +
                        "</SearchHistory><SearchSort>" + str4 + "</SearchSort></SearchCondition></Search>";
            return searchSql;
        }

        /// <summary>
        /// 处理路径
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private static string Processingpath(string path)
        {
            //文件路径包含文件的名称处理
            string[] strs = path.Split('\\');
            path = path.Replace(strs[0], SR.GetString(strs[0]));
            if (strs[0] == "PublicRoot")
            {
                path = path.Replace(strs[0], WebsiteUtility.GetCompanyName());
            }
            else if (strs[0] == "PersonalRoot")
            {
                path = path.Replace(strs[0], WebsiteUtility.GetPersonalSpaceName());
            }
            return path;
        }
    }
}
