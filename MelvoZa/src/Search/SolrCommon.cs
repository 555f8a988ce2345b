using System;
using System.Collections.Generic;
using EasyNet.Solr.Impl;
using EasyNet.Solr;
using System.Linq;
using EasyNet.Solr.Commons;

namespace MelvoZa.Search
{
    using MelvoZa.Search;
    using System.Collections;
    using static MelvoZa.Dto.SolrConstant;

    class SolrCommon
    {
        private string token;
        public SolrCommon(string token)
        {
            this.token = token;
        }

        /// <summary>
        /// Puts a backslash before each Lucene syntax character in the set so it matches literally,
        /// e.g. "a+b(c)" becomes "a\+b\(c\)"; null or empty input comes back unchanged. Spaces, '*'
        /// and '?' are not in the set, so word splits and wildcards typed in the keyword still
        /// work.
        /// </summary>
        private static string EscapeQueryChars(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;
            var sb = new System.Text.StringBuilder(value.Length);
            foreach (var c in value)
            {
                if ("\\+-!():^[]\"{}~|&/".IndexOf(c) >= 0)
                    sb.Append('\\');
                sb.Append(c);
            }
            return sb.ToString();
        }
        /// <summary>
        /// 得到自动完成建议列表
        /// </summary>
        public List<string> GetSuggestSearch(string searchType, string solrUrl, string keyword, string objPath)
        {
            // Returns at most 8 distinct suggestions that contain the lowercased keyword. Only the
            // four search types in the switch below are handled; for any other type the second
            // switch parses nothing, so the list it returns is empty.
            List<string> autosuggest = new List<string>();
            var surl = string.Empty;
            var suggestion = string.Empty;
            var suggest = string.Empty;
            var fieldFilterSearchString = string.Empty;
            // kw keeps the typed keyword in lowercase, before any escaping or wrapping, for the
            // final Contains filter; keyword itself is rewritten for each type below.
            var kw = keyword.ToLower();

            if (!String.IsNullOrEmpty(objPath))
            {
                // Escapes backslashes and double quotes so the path can sit inside the quoted
                // filepath or folderpath phrase, e.g. a\b"c becomes a\\b\"c.
                objPath = objPath.Replace("\\", "\\\\").Replace("\"", "\\\"");
            }

            switch (searchType.ToLower())
            {
                case "file":
                case "filename":
                    surl = solrUrl.Split('|')[0];
                    suggest = "suggest_topic";
                    suggestion = "filename_suggest";
                    keyword = EscapeQueryChars(keyword.ToLower());
                    // Matches the term as a substring wildcard or as a plain term, e.g. "rep"
                    // becomes filename:(  *rep* OR  rep ).
                    keyword = "filename:(  *" + keyword + "* OR  " + keyword + " )";
                    fieldFilterSearchString = string.Format("+filepath:(\"{0}\")", objPath);
                    break;
                case "filetag":
                    surl = solrUrl.Split('|')[0];
                    suggest = "suggest_tag";
                    suggestion = "suggestion";
                    fieldFilterSearchString = string.Format("+filepath:(\"{0}\")", objPath);
                    break;
                case "filecontent":
                    surl = solrUrl.Split('|')[1];
                    suggest = "suggest";
                    suggestion = "suggestion";
                    // Content suggestions look for the escaped keyword as one quoted phrase and
                    // build no path filter.
                    keyword = string.Format("\"{0}\"", EscapeQueryChars(keyword));
                    break;
                case "foldername":
                    surl = solrUrl.Split('|')[2];
                    suggest = "suggest_topic";
                    suggestion = "foldername";
                    keyword = EscapeQueryChars(keyword.ToLower());
                    keyword = "foldername:(  *" + keyword + "* OR  " + keyword + " )";
                    fieldFilterSearchString = string.Format("+folderpath:(\"{0}\")", objPath);
                    break;
            }
            // Keeps the text before the first comma, the node the request is sent to; e.g.
            // "h1/c,h2/c" gives "h1/c".
            var suggestServerUrl = surl.Substring(0, surl.Split(',')[0].Length);
            SolrQueryOperations<NamedList> slrApi = new SolrQueryOperations<NamedList>(new SolrQueryConnection<NamedList>
            {
                ServerUrl = suggestServerUrl
            });

            slrApi.ResponseWriter = "javabin";

            IDictionary<string, ICollection<string>> param = new Dictionary<string, ICollection<string>>();
            // 16 rows are requested and at most 8 are returned; duplicates and entries that do not
            // contain kw are dropped in between.
            param.Add("rows", new List<string>() { "16" });
            if (surl.Split(',').Length > 1)
            {
                var shards = new List<string> { };
                surl = surl.Replace("http://", "");
                shards.Add(surl);
                param.Add("shards", shards);
            }
            param.Add("fq", new List<string>() { fieldFilterSearchString });

            ISolrQuery query = new SolrQuery(keyword);
            // The handler path is "/" plus the name chosen above, e.g. "/suggest_topic" for file
            // names.
            var svrResult = slrApi.Query("", "/" + suggest, query, param);
            switch (searchType.ToLower())
            {
                case "file":
                case "filename":
                case "foldername":
                    // Name and folder suggestions are read from the returned field named in
                    // suggestion; tag and content results are read by BinarySuggestParser.
                    var parser = new BinaryExtendParser { FieldName = suggestion };
                    autosuggest = parser.Parse(svrResult);
                    break;
                case "filetag":
                case "filecontent":
                    autosuggest = new BinarySuggestParser().Parse(svrResult);
                    break;
            }

            // 补充判断，只取与输入相关的数据  
            if (autosuggest != null && autosuggest.Count > 0)
            {
                // Distinct keeps the first occurrence of each entry in order, then the filter
                // keeps only entries whose lowercase form contains kw; e.g. kw "rep" keeps
                // "Report" and drops "Draft".
                autosuggest = autosuggest.Distinct().Where(x => x.ToLower().Contains(kw)).ToList();
                if (autosuggest.Count > 8)
                {
                    autosuggest = autosuggest.GetRange(0, 8);
                }
            }

            return autosuggest;
        }
        /// <param name="searchUrls"> 搜索引擎的URl 地址1，1</param>
        /// <param name="searchStr">搜索条件id信息</param>
        public void GetFacetSearch(string searchUrls, string searchStr, EDoc2FacetCondition eDoc2FacetCondition,
            out IDictionary<string, IList<FacetField>> facetFieldResult, out IList<FacetField> facetQueriesResult)
        {
            // Runs a query with rows 0, so only facet counts come back, and returns field facets
            // through facetFieldResult and facet query counts through facetQueriesResult. The
            // lists in eDoc2FacetCondition are sent as given.
            string serverUrl = searchUrls.Substring(0, searchUrls.Split(',')[0].Length);
            SolrQueryOperations<NamedList> solrApi = new SolrQueryOperations<NamedList>(new SolrQueryConnection<NamedList>
            {
                ServerUrl = serverUrl
            });

            solrApi.ResponseWriter = "javabin";

            IDictionary<string, ICollection<string>> param = new Dictionary<string, ICollection<string>>();
            List<string> facet = new List<string>() { "true" };
            List<string> searchrows = new List<string>() { "0" };

            param.Add("rows", searchrows); // 搜索返回行数  
            // Terms in searchStr with no explicit operator must all match.
            param.Add("q.op", new List<string>() { "AND" }); // 搜索逻辑操作  

            param.Add("facet", facet); // 返回facet功能  
            param.Add("facet.field", eDoc2FacetCondition.Facetfields); //返回的facetfield列表
            param.Add("facet.prefix", eDoc2FacetCondition.FacetPrefix); //筛选某一个字段前缀
            param.Add("facet.query", eDoc2FacetCondition.FacetQueries);
            param.Add("facet.offset", eDoc2FacetCondition.FacetOffset); //从第几个开始返回。
            param.Add("facet.length", eDoc2FacetCondition.FacetLength); //返回的长度。
            // facet.sort true orders facet values by count, highest first.
            param.Add("facet.sort", new List<string>() { "true" });
            List<string> mincount = new List<string>() { "1" };
            // A mincount of 1 leaves out values that match no documents.
            param.Add("facet.mincount", mincount);

            if (searchUrls.Split(',').Length > 1)
            {
                var shards = new List<string> { };
                searchUrls = searchUrls.Replace("http://", "");
                shards.Add(searchUrls);
                param.Add("shards", shards);
            }
            ISolrQuery query = new SolrQuery(searchStr);
            // An empty condition matches every document, so the counts cover the whole core.
            if (string.IsNullOrEmpty(searchStr))
            {
                query = SolrQuery.All;
            }
            var sr = solrApi.Query("", "/select", query, param);
            BinaryFacetFieldsParser rp = new BinaryFacetFieldsParser();
            facetFieldResult = rp.Parse(sr);
            BinaryFacetQueriesParser bp = new BinaryFacetQueriesParser();
            facetQueriesResult = bp.Parse(sr);

        }


        /// <param name="solrUrl">"搜索引擎地址1，2"</param>
        /// <param name="searchStr">"搜索文件条件"</param>
        public void GetFileFacetSearch(string solrUrl, string searchStr, EDoc2FacetCondition eDoc2FacetCondition,
            out IDictionary<string, IList<FacetField>>
                facetFieldResult,
            out IList<FacetField> facetQueriesResult)
        {
            // solrUrl is passed through without a '|' split, so it has to be a single
            // comma-separated server group.
            GetFacetSearch(solrUrl, searchStr, eDoc2FacetCondition, out facetFieldResult, out facetQueriesResult);
        }

        /// <summary>
        /// SearchFile
        /// </summary>
        /// <param name="solrUrl"> 以|分割的solr地址</param>
        /// <param name="searchType">2:文档全文</param>
        /// <param name="keyWord">关键词</param>
        /// <param name="startNum">开始记录</param>
        /// <param name="pageSize">每页大小</param>
        /// <param name="hlstrSize">高亮摘要大小</param>
        /// <param name="folderId">规则范围</param>
        public SearchResult SearchFile(string solrUrl, string searchType, string keyWord,
            int startNum, int pageSize, int hlstrSize, int folderId)
        {
            // Searches the content core, the second '|' group, for files whose name matches the
            // escaped keyword, or name or content when searchType is "2". When folderId is
            // positive, filepath must also match it. Each row gets id and name, and content
            // searches add the first content fragment for that id from HltStr. Returns null when
            // no rows come back.
            SolrHandler<IEdoc2SearchResult> solr = new SolrHandler<IEdoc2SearchResult>();
            string editionurl = solrUrl.Split('|')[1];
            string escapedKeyWord = EscapeQueryChars(keyWord);
            // e.g. keyword "a b" gives filename:(a b), and with folderId 5 it gives +filename:(a
            // b) +filepath:(5).
            string defaultFilterCondition = string.Format("filename:({0})", escapedKeyWord);
            if (folderId > 0)
                defaultFilterCondition = string.Format("+filename:({0}) +filepath:({1})", escapedKeyWord, folderId);

            List<string> returnFieldList = new List<string> { "fileid", "filename" };

            var isFT = (searchType == "2"); // 全文检索

            if (isFT == true)
            {
                // e.g. "a b" with folderId 5 gives +(filename:(a b) OR filecontent:(a b))
                // +filepath:(5); the + marks required clauses.
                defaultFilterCondition = string.Format("filename:({0}) OR filecontent:({0})", escapedKeyWord);
                if (folderId > 0)
                    defaultFilterCondition = string.Format("+(filename:({0}) OR filecontent:({0})) +filepath:({1})", escapedKeyWord, folderId);
            }


            List<string> sortFieldList = new List<string>();
            Dictionary<string, IDictionary<string, IList<string>>> HltStr;

            // Built without tags, so it fills id, name and the excerpt only.
            IObjectDeserializer<IEdoc2SearchResult> deserializer = new FileContentObjectDeserialize();
            // HltStr comes back keyed by the file id as text and then by field name, as the lookup
            // below reads it.
            var relist = solr.SearchFile(editionurl, defaultFilterCondition, returnFieldList, sortFieldList,
                startNum.ToString(), pageSize.ToString(), deserializer, isFT, hlstrSize, out HltStr);
            List<AutoComplete> results = new List<AutoComplete>();
            try
            {
                AutoComplete autoComplete;
                for (int i = 0; i < relist.Count; i++)
                {
                    var row = relist[i];
                    autoComplete = new AutoComplete();
                    autoComplete.FileId = row.ObjId;
                    autoComplete.FileName = row.ObjName;
                    if (isFT && HltStr != null)
                    {
                        if (HltStr.ContainsKey(row.ObjId.ToString()))
                        {
                            // A missing "filecontent" key or an empty fragment list throws here
                            // and is swallowed, so FileContent stays unset for that row.
                            try
                            {
                                autoComplete.FileContent = HltStr[row.ObjId.ToString()]["filecontent"][0];
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                    results.Add(autoComplete);
                }
            }
            catch (Exception exlog)
            {
                // Rows added before the error are kept and returned.
                Common.Errorlog.Error("SearchFileName=" + exlog);
            }
            // Callers get null, not an empty SearchResult, when there are no rows.
            if (results.Count == 0)
                return null;
            // TotalCount is the number of matches Solr reports, which can exceed the rows on this
            // page.
            return new SearchResult()
            {
                TotalCount = relist.NumFound,
                AutoCompletes = results
            };

        }
    }
}
