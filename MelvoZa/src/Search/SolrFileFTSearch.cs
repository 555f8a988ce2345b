/*
 * Runs file searches built from one EDoc2SearchCondition, which is fixed at construction and
 * shared by every call, against two Solr cores. The file core, queried with SearchString, returns
 * matching file ids. The paged Search overload then sends those ids to the file-content core for
 * names, tags and excerpts: GetDisplayFiles joins the ids into an " OR " string, and
 * GetFileContent turns it into a fileid query, adding any clause Common.GetSolrFileContent builds
 * from SearchXml. The dictionaries and feedback rows that come back are written onto the result
 * objects. The other overloads return ids or id-only result objects, and each returns 0.
 */
using System;
using System.Collections.Generic;
using EasyNet.Solr;
using MelvoZa.Search;

namespace MelvoZa.Search
{
    /// <summary>
    /// RX80_Search
    /// </summary>
    public class SolrFileFTSearch : IEDoc2FileFTSearch
    {
        private readonly EDoc2SearchCondition conditionEntiy;
        /// <summary>
        /// Mirrors CheckPerm; when false the paged search asks for 10 extra rows and counts them
        /// down in GetDisplayFiles.
        /// </summary>
        private bool FilterFile
        {
            get { return conditionEntiy.CheckPerm; }
        }

        #region IEDoc2FileFTSearch 成员

        public SolrFileFTSearch(EDoc2SearchCondition conditionEntiy)
        {
            this.conditionEntiy = conditionEntiy;
        }


        /// <summary>
        /// 检索
        /// </summary>
        public int Search(out List<IEdoc2SearchResult> resultList)
        {
            // Fetches at most the first 1000 matching file ids, with AND as the default operator
            // and the condition's sort unless it is "default".
            resultList = new List<IEdoc2SearchResult>();
            SolrHandler<IEdoc2SearchResult> solr = new SolrHandler<IEdoc2SearchResult>();
            string searchurl = conditionEntiy.SolrFileUrls;
            string searchString = conditionEntiy.SearchString;

            int startNum = 0, pageSize = 1000;

            List<string> sortFieldList = new List<string>();
            if (conditionEntiy.SearchSort.ToLower() != "default")
            { sortFieldList.Add(conditionEntiy.SearchSort); }
            List<string> returnFieldList = new List<string> { "fileid" }; //只返回id信息
            IObjectDeserializer<IEdoc2SearchResult> deserializer = new EDoc2FileSearchResultDeserialize();
            //搜索并返回结果
            var qrList = solr.Search(searchurl, searchString, returnFieldList, sortFieldList,
                 startNum.ToString(), pageSize.ToString(), "AND", deserializer);
            // This overload only copies the rows; no names or content are fetched.
            resultList = GetDisplayFiles(qrList);

            return 0;
        }

        private List<IEdoc2SearchResult> GetDisplayFiles(QueryResults<IEdoc2SearchResult> queryResult)
        {
            List<IEdoc2SearchResult> displayList = new List<IEdoc2SearchResult>();

            for (int i = 0; i < queryResult.Count; i++)
            {
                // The cast relies on EDoc2FileSearchResultDeserialize building Edoc2SearchResult
                // objects.
                displayList.Add((Edoc2SearchResult)queryResult[i]);
            }
            return displayList;
            
        }

        //检索
        public int Search(int startNum, int pageSize, out int endNum, out List<IEdoc2SearchResult> resultList)
        {
            // Fetches one page of ids starting at row startNum and then fills in names, tags and
            // content. endNum comes back as startNum plus the number of rows returned, ready to
            // use as the next start.
            resultList = new List<IEdoc2SearchResult>();
            endNum = startNum;
            SolrHandler<IEdoc2SearchResult> solr = new SolrHandler<IEdoc2SearchResult>();
            string searchurl = conditionEntiy.SolrFileUrls;
            string searchString = conditionEntiy.SearchString;
            var rowsvalue = pageSize;

            
            if (!FilterFile)
            {
                // e.g. pageSize 20 asks Solr for 30 rows starting at startNum.
                rowsvalue += 10; //换页太多时影响效率
            }

            IObjectDeserializer<IEdoc2SearchResult> deserializer = new EDoc2FileSearchResultDeserialize();

            List<string> returnFieldList = new List<string> { "fileid" };
            List<string> sortFieldList = new List<string>();
            if (conditionEntiy.SearchSort.ToLower() != "default")
            { sortFieldList.Add(conditionEntiy.SearchSort); }

            //搜索并返回结果
            var qrList = solr.Search(searchurl, searchString, returnFieldList, sortFieldList,
                Convert.ToString(startNum), Convert.ToString(rowsvalue), "AND", deserializer);

            // rowsvalue is passed on, not pageSize, so up to pageSize + 10 rows can come back when
            // FilterFile is false.
            resultList = GetDisplayFiles(qrList, rowsvalue, ref endNum);
            if (resultList != null)
            {
                // Only the first row gets Solr's total match count, because the loop breaks after
                // one pass; an empty list gets none.
                foreach (Edoc2SearchResult row in resultList)
                {
                    row.TotalCount = Convert.ToInt32(qrList.NumFound);
                    break;
                }
            }
            return 0;
        }
        /// <summary>
        /// 得到检索列表
        /// </summary>
        private List<IEdoc2SearchResult> GetDisplayFiles(QueryResults<IEdoc2SearchResult> queryResult, int pageSize, ref int endNum)
        {
            // Copies each returned row into displayList, adds one to endNum per row and builds
            // idString such as " OR 12 OR 15". That string drives the content-core lookup whose
            // results are written onto the same row objects.
            string idString = string.Empty;
            List<IEdoc2SearchResult> displayList = new List<IEdoc2SearchResult>();

            for (int i = 0; i < queryResult.Count || pageSize<0; i++)
            {
                //分页数量增加
                endNum++;
                Edoc2SearchResult curRow = (Edoc2SearchResult)queryResult[i];
                displayList.Add(curRow);
                if (FilterFile == false)
                {
                    idString += " OR " + curRow.ObjId.ToString();
                    // pageSize counts down only when FilterFile is false.
                    pageSize--;
                }
                else
                {
                    idString += " OR " + curRow.ObjId.ToString();
                }
            }
            // Skipped when no rows came back, so the empty list is returned as is.
            if (!string.IsNullOrEmpty(idString))
            {
                Dictionary<string, string> dicFileName; // 对于文档全文检索，返回的是带样式的结果
                Dictionary<string, string> dicFileContent;
                Dictionary<string, string> dicFileTag;
                QueryResults<IEdoc2SearchResult> feedBackList; // 反馈信息
                GetFileContent(idString, out dicFileName, out dicFileContent, out dicFileTag, out feedBackList);
                if (dicFileName != null && dicFileName.Count > 0)
                {
                    foreach (Edoc2SearchResult sr in displayList)
                    {
                        if (dicFileName.ContainsKey(sr.ObjId.ToString()))
                        {
                            // Rows whose id is not in dicFileName keep the name they already had.
                            sr.ObjName = dicFileName[sr.ObjId.ToString()];
                        }
                    }
                }
                if (dicFileTag != null && dicFileTag.Count > 0)
                {
                    foreach (Edoc2SearchResult sr in displayList)
                    {
                        if (dicFileTag.ContainsKey(sr.ObjId.ToString()))
                        {
                            sr.ObjTag = dicFileTag[sr.ObjId.ToString()];
                        }
                    }
                }

                // 如果CheckNoRemarkInfo为真，不要反馈信息
                if (!conditionEntiy.CheckNoRemarkInfo)
                {
                    if (dicFileContent != null && dicFileContent.Count > 0)
                    {
                        // Iterates queryResult, not displayList; both hold the same objects, so
                        // content written here shows up in the returned list.
                        foreach (Edoc2SearchResult sr in queryResult)
                        {
                            if (dicFileContent.ContainsKey(sr.ObjId.ToString()))
                            {
                                sr.ObjContent = dicFileContent[sr.ObjId.ToString()];
                            }
                            else // 取前300 个字
                            {
                                // Ids missing from dicFileContent take the excerpt of the
                                // feedBackList row with the same id, found by a linear scan.
                                foreach (Edoc2SearchResult sr2 in feedBackList)
                                {
                                    if (sr2.ObjId == sr.ObjId) // 取前300 个字
                                    {
                                        sr.ObjContent = sr2.ObjContent;
                                        break;
                                    }
                                }
                            }

                        }
                    }
                    else if (feedBackList != null && feedBackList.Count > 0)
                    {
                        // Used when no content dictionary came back: the excerpt and tag come from
                        // the matching feedback row, with spaces in the tag turned into commas,
                        // e.g. "a b" becomes "a,b".
                        foreach (Edoc2SearchResult sr in queryResult)
                        {
                            foreach (Edoc2SearchResult sr2 in feedBackList)
                            {
                                if (sr2.ObjId == sr.ObjId)
                                {
                                    sr.ObjContent = sr2.ObjContent;
                                    sr.ObjTag = sr2.ObjTag.Replace(" ", ",");
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            return displayList;
        }

        /// <summary>
        /// 得到文件内容搜索
        /// </summary>
        private void GetFileContent(string searchStr, out Dictionary<string, string> dicFileName,
            out Dictionary<string, string> dicFileContent,
            out Dictionary<string, string> dicFileTag, out QueryResults<IEdoc2SearchResult> queryResults)
        {
            // Queries SolrFileContentUrls for the ids in searchStr and returns the name, content
            // and tag maps plus the deserialized feedback rows. With an empty searchStr the maps
            // stay empty and queryResults stays null.
            dicFileName = new Dictionary<string, string>();
            dicFileContent = new Dictionary<string, string>();
            dicFileTag = new Dictionary<string, string>();
            // Becomes "true" only when a content clause is added below.
            var FilterTag = "false"; //不对文件标签查询
            queryResults = null;

            SolrHandler<IEdoc2SearchResult> solr = new SolrHandler<IEdoc2SearchResult>();

            string searchurl = conditionEntiy.SolrFileContentUrls;

            char[] seps = { 'O', 'R' };
            // Splits on the characters 'O' and 'R', and each " OR " makes two separators: " OR 12
            // OR 15" splits into 5 pieces, giving (5-1)/2 = 2 ids.
            int hitNum = (searchStr.Split(seps).Length - 1) / 2;
            if (!string.IsNullOrEmpty(searchStr))
            {

                #region 得到条件
                // Trim and TrimStart turn " OR 12 OR 15" into " 12 OR 15", which becomes +fileid:(
                // 12 OR 15).
                searchStr = searchStr.Trim().TrimStart(seps);
                searchStr = string.Format("+fileid:({0})", searchStr);

                List<string> returnFieldList = new List<string> { "filename", "filecontent" };
                string searchFileContentString;
                bool Isfiletag = false;
                // For "TagFile" searches only filetag is requested, and the deserializer reads
                // tags.
                if (conditionEntiy.SearchType == "TagFile")
                {
                    Isfiletag = true;
                    returnFieldList = new List<string> { "filetag" };
                }
                Common.GetSolrFileContent(conditionEntiy.SearchXml, Isfiletag, out searchFileContentString);
                if (!string.IsNullOrEmpty(searchFileContentString))
                {
                    // Adds the clause as a second required group, e.g. +fileid:( 12 OR 15)
                    // +(clause).
                    searchStr = string.Format("{0} +({1})", searchStr, searchFileContentString);
                    FilterTag = "true";
                }
                #endregion

                // The id count from hitNum goes in the sort-list position of this Search overload,
                // written as text.
                List<string> sortFieldList = new List<string> { Convert.ToString(hitNum) };

                //搜索并返回结果
                IObjectDeserializer<IEdoc2SearchResult> deserializer = new FileContentObjectDeserialize(Isfiletag);
                // The three dictionaries created above are replaced by the ones this call returns.
                queryResults = solr.Search(searchurl, searchStr, FilterTag, sortFieldList, returnFieldList,
                    deserializer, Isfiletag, out dicFileName, out dicFileContent, out dicFileTag);

            }
        }
        #endregion


        /// <summary>
        /// Rule 扩展搜索
        /// </summary>
        public int Search(int pageNum, int pageSize, out int totalCount, out List<int> idList)
        {
            // Returns one page of matching file ids, with pageNum counting from 1, and sets
            // totalCount to the number of matches Solr reports.
            idList = new List<int>();
            SolrHandler<IEdoc2SearchResult> solr = new SolrHandler<IEdoc2SearchResult>();
            string searchurl = conditionEntiy.SolrFileUrls;
            string searchString = conditionEntiy.SearchString;

            // e.g. pageNum 3 with pageSize 20 starts at row 40.
            var startNum = (pageNum - 1) * pageSize;

            List<string> returnFieldList = new List<string> { "fileid" }; //只返回id信息
            List<string> sortFieldList = new List<string>();
            if (conditionEntiy.SearchSort.ToLower() != "default")
            { sortFieldList.Add(conditionEntiy.SearchSort); }

            IObjectDeserializer<IEdoc2SearchResult> deserializer = new EDoc2FileSearchResultDeserialize();
            //搜索并返回结果
            var qrList = solr.Search(searchurl, searchString, returnFieldList, sortFieldList,
                 startNum.ToString(), pageSize.ToString(), "AND", deserializer);
            for (int i = 0; i < qrList.Count; i++)
            {
                var curRow = qrList[i];
                idList.Add(curRow.ObjId);
            }
            totalCount = Convert.ToInt32(qrList.NumFound);
            return 0;
        }

        /// <summary>
        /// 搜索文件并返回对象列表
        /// </summary>
        public int SearchPage(int pageNum, int pageSize, out int totalCount, out List<IEdoc2SearchResult> resultList)
        {
            // Pages the same way as the id-only overload but returns the id-only result objects
            // themselves.
            resultList = new List<IEdoc2SearchResult>();
            SolrHandler<IEdoc2SearchResult> solr = new SolrHandler<IEdoc2SearchResult>();

            string searchurl = conditionEntiy.SolrFileUrls;
            string searchString = conditionEntiy.SearchString;

            IObjectDeserializer<IEdoc2SearchResult> deserializer = new EDoc2FileSearchResultDeserialize();


            var startNum = (pageNum - 1) * pageSize;
            List<string> returnFieldList = new List<string> { "fileid" };
            // Here "default" is compared case-sensitively and sent as an empty sort entry, while
            // the other overloads send an empty list.
            List<string> sortFieldList = new List<string> { conditionEntiy.SearchSort == "default" ? "" : conditionEntiy.SearchSort };
            //搜索并返回结果
            var qrList = solr.Search(searchurl, searchString, returnFieldList, sortFieldList,
                 startNum.ToString(), pageSize.ToString(), "AND", deserializer);

            for (int i = 0; i < qrList.Count; i++)
            {
                var curRow = qrList[i];
                resultList.Add(curRow);
            }

            totalCount = Convert.ToInt32(qrList.NumFound);
            return 0;
        }
    }
}
