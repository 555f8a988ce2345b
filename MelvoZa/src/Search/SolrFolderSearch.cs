/*
 * Runs folder searches against a Solr server, reading the server URL, query string, sort and
 * permission flag from the search condition given to the constructor. Every query method builds
 * the same request: a new SolrHandler, a field list with only folderid, an optional sort, and a
 * folder result deserializer, then passes a start offset and row count as strings. The methods
 * differ only in how they pick the offset and row count, and in whether they return result objects
 * or just their ObjId values. Each query method returns 0 and reports its data through out
 * parameters.
 */
using EasyNet.Solr;
using System;
using System.Collections.Generic;

namespace MelvoZa.Search
{
    /// <summary>
    /// Solr文件夹检索类
    /// </summary>
    public class SolrFolderSearch : IEDoc2FolderSearch
    {
        /// <summary>
        /// Read by every query method for the Solr URL, search string, sort and CheckPerm, so it
        /// must be non-null before any search runs.
        /// </summary>
        private EDoc2SearchCondition conditionEntiy = null;

        public SolrFolderSearch(EDoc2SearchCondition conditionEntiy)
        {
            this.conditionEntiy = conditionEntiy;
        }

        /// <summary>
        /// Mirrors CheckPerm on the condition; the startNum overload of Search reads it to decide
        /// whether to enlarge its row count.
        /// </summary>
        public bool FilterFolder
        {
            get { return conditionEntiy.CheckPerm; }
        }

        /// <summary>
        /// Fetches rows from offset 0 with a fixed limit of 1000, so matches past the first 1000
        /// are never returned.
        /// </summary>
        public int Search(out List<IEdoc2SearchResult> resultList)
        {
            resultList = new List<IEdoc2SearchResult>();
            SolrHandler<IEdoc2SearchResult> handler = new SolrHandler<IEdoc2SearchResult>();
            string serverUrl = conditionEntiy.SolrFolderUrls;
            string searchStr = conditionEntiy.SearchString;
            int pageSize = 1000;
            List<string> flList = new List<string>() { "folderid" };
            List<string> sortList = new List<string>();
            // SearchSort must be non-null because ToLower is called on it; "default" in any letter
            // case sends an empty sort list, so Solr's default ordering applies.
            if (conditionEntiy.SearchSort.ToLower() != "default")
            {
                sortList.Add(conditionEntiy.SearchSort);
            }
            IObjectDeserializer<IEdoc2SearchResult> objectDeserialize = new EDoc2FolderSearchResultDeserialize();
            // The same "AND" argument and deserializer are passed in every method, so only the
            // offset, row count and sort vary between calls.
            EasyNet.Solr.QueryResults<IEdoc2SearchResult> queryResult = handler.Search(serverUrl, searchStr, flList, sortList,
                "0", pageSize.ToString(), "AND", objectDeserialize);
            resultList = getDisplayFolders(queryResult);
            int totalCount = Convert.ToInt32(queryResult.NumFound);
            return 0;
        }

        /// <summary>
        /// 将查询结果全部装入显示结果集
        /// </summary>
        /// <returns></returns>
        private List<IEdoc2SearchResult> getDisplayFolders(EasyNet.Solr.QueryResults<IEdoc2SearchResult> queryResult)
        {
            List<IEdoc2SearchResult> displayResultList = new List<IEdoc2SearchResult>();
            // Copies every returned item in index order into a new list, so later changes to the
            // list do not touch queryResult.
            for (int i = 0; i < queryResult.Count; i++)
            {
                displayResultList.Add(queryResult[i]);
            }
            return displayResultList;
        }

        /// <summary>
        /// 重载查询
        /// </summary>
        /// <param name="startNum">起始页</param>
        /// <param name="pageSize">每页显示数</param>
        /// <param name="endNum">结束页</param>
        /// <param name="resultList">检索结果</param>
        /// <returns></returns>
        public int Search(int startNum, int pageSize, out int endNum, out List<IEdoc2SearchResult> resultList)
        {
            // endNum starts at startNum and grows by one for each returned item, so it ends as the
            // next offset: startNum 20 with 15 hits gives 35.
            endNum = startNum;
            resultList = new List<IEdoc2SearchResult>();

            SolrHandler<IEdoc2SearchResult> handler = new SolrHandler<IEdoc2SearchResult>();
            string serverUrl = conditionEntiy.SolrFolderUrls;
            string searchStr = conditionEntiy.SearchString;
            // With permission filtering off, 100 extra rows are requested: a pageSize of 50
            // becomes 150.
            if (!FilterFolder)
            {
                pageSize = pageSize + 100;
            }
            IObjectDeserializer<IEdoc2SearchResult> objectDeserialize = new EDoc2FolderSearchResultDeserialize();
            List<string> flList = new List<string>() { "folderid" };
            List<string> sortList = new List<string>();
            if (conditionEntiy.SearchSort.ToLower() != "default")
            {
                sortList.Add(conditionEntiy.SearchSort);
            }
            EasyNet.Solr.QueryResults<IEdoc2SearchResult> queryResult = handler.Search(serverUrl, searchStr, flList, sortList,
                startNum.ToString(), pageSize.ToString(), "AND", objectDeserialize);
            resultList = getDisplayFolders(queryResult, pageSize, ref endNum);
            // Only the first result receives TotalCount, set to NumFound; the loop breaks after
            // one item, and an empty list leaves nothing set.
            foreach (var item in resultList)
            {
                (item as Edoc2SearchResult).TotalCount = Convert.ToInt32(queryResult.NumFound);
                break;
            }
            return 0;
        }

        /// <summary>
        /// 查询会以树形形式展示，查询出的文件夹结果集需要进一步过滤
        /// 有权限的文件夹显示出这个文件夹的ID，无权限的文件夹只显示ID，不显示Name
        /// 如果查询出的文件夹不是通过文件名检索出的，那么在结果集中过滤掉
        /// </summary>
        /// <returns></returns>
        public List<IEdoc2SearchResult> getDisplayFolders(EasyNet.Solr.QueryResults<IEdoc2SearchResult> queryResult, int pageSize, ref int endNum)
        {
            List<IEdoc2SearchResult> displayResultList = new List<IEdoc2SearchResult>();
            for (int i = 0; i < queryResult.Count || pageSize < 0; i++)
            {
                // Incremented before each Add, so endNum always equals its starting value plus the
                // number of items added.
                endNum += 1;
                displayResultList.Add(queryResult[i]);
            }
            return displayResultList;
        }

        /// <summary>
        /// 过时的分页流程中用到的带过滤的文件夹查询
        /// 直接查询出需要进行权限过滤的数据
        /// 只查询出文件夹的ID，在外面的过滤中装入完整SolrResult对象
        /// </summary>
        /// <returns></returns>
        public int Search(int pageNum, int pageSize, out int totalCount, out List<int> idList)
        {
            // Only the ObjId of each hit is collected; callers must load the full objects
            // themselves.
            idList = new List<int>();

            SolrHandler<IEdoc2SearchResult> handler = new SolrHandler<IEdoc2SearchResult>();
            string serverUrl = conditionEntiy.SolrFolderUrls;
            string searchStr = conditionEntiy.SearchString;
            // pageNum is 1-based: pageNum 3 with pageSize 20 gives rankBegin 40, so Solr returns
            // rows 40 to 59.
            int rankBegin = (pageNum - 1) * pageSize;
            List<string> flList = new List<string>() { "folderid" };
            List<string> sortList = new List<string>();
            if (conditionEntiy.SearchSort.ToLower() != "default")
            {
                sortList.Add(conditionEntiy.SearchSort);
            }

            IObjectDeserializer<IEdoc2SearchResult> objectDeserialize = new EDoc2FolderSearchResultDeserialize();

            QueryResults<IEdoc2SearchResult> queryResult = handler.Search(serverUrl, searchStr, flList, sortList,
                rankBegin.ToString(), pageSize.ToString(), "AND", objectDeserialize);

            //综合查询方式结果集等于查询出的有权限的ID集合
            for (int j = 0; j < queryResult.Count; j++)
            {
                idList.Add(queryResult[j].ObjId);
            }

            // NumFound counts every match in the index, not just the rows on this page, so a
            // caller can work out the page count.
            totalCount = Convert.ToInt32(queryResult.NumFound);

            return 0;
        }

        /// <summary>
        /// 文件夹检索重载方法
        /// 带实际分页功能
        /// </summary>
        /// <param name="pageNum"></param>
        /// <param name="pageSize"></param>
        /// <param name="totalCount"></param>
        /// <param name="resultList"></param>
        /// <returns></returns>
        public int SearchPage(int pageNum, int pageSize, out int totalCount, out List<IEdoc2SearchResult> resultList)
        {
            resultList = new List<IEdoc2SearchResult>();

            SolrHandler<IEdoc2SearchResult> handler = new SolrHandler<IEdoc2SearchResult>();
            string serverUrl = conditionEntiy.SolrFolderUrls;
            string searchStr = conditionEntiy.SearchString;
            // Uses the same 1-based offset as the idList overload: pageNum 1 starts at row 0.
            int rankBegin = (pageNum - 1) * pageSize;
            List<string> flList = new List<string>() { "folderid" };
            List<string> sortList = new List<string>();
            if (conditionEntiy.SearchSort.ToLower() != "default")
            {
                sortList.Add(conditionEntiy.SearchSort);
            }

            IObjectDeserializer<IEdoc2SearchResult> objectDeserialize = new EDoc2FolderSearchResultDeserialize();

            QueryResults<IEdoc2SearchResult> queryResult = handler.Search(serverUrl, searchStr, flList, sortList,
                rankBegin.ToString(), pageSize.ToString(), "AND", objectDeserialize);

            //综合查询方式结果集等于查询出的有权限的ID集合
            for (int j = 0; j < queryResult.Count; j++)
            {
                // Keeps the whole deserialized result object, unlike the idList overload, which
                // keeps only ObjId.
                resultList.Add(queryResult[j]);
            }

            // As in the startNum overload, only the first item carries TotalCount, so readers of
            // the list must look at element 0.
            foreach (var item in resultList)
            {
                (item as Edoc2SearchResult).TotalCount = Convert.ToInt32(queryResult.NumFound);
                break;
            }

            // Also returned through the out parameter, so the total is available even when the
            // page is empty.
            totalCount = Convert.ToInt32(queryResult.NumFound);

            return 0;
        }
    }
}
