using EasyNet.Solr;
using EasyNet.Solr.Commons;
using EasyNet.Solr.Impl;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelvoZa.Search
{
    /// <summary>
    /// solr检索类
    /// </summary>
    public class SolrHandler<T>
    {
        #region 检索方法


        /// <summary>
        /// 检索全文及附件内容
        /// </summary>
        /// <returns></returns>
        public QueryResults<T> Search(string serverUrl, string searchStr, string startNum, string pageSize, string highlight,
            List<string> highlightFieldList, IObjectDeserializer<T> objectDeserialize, out string hlStr)
        {
            // hlStr is cleared first so the out parameter is set on every path, and it stays ""
            // when highlighting is off or no snippet comes back.
            hlStr = "";
            string tempUrl = serverUrl.Substring(0, serverUrl.Split(',')[0].Length);
            // A new connection aimed only at that first URL is made on each call; nothing is
            // reused between searches.
            SolrQueryOperations<NamedList> solrQueryOperations = new SolrQueryOperations<NamedList>(new SolrQueryConnection<NamedList>() { ServerUrl = tempUrl });
            // The javabin writer is requested because both parsers below read the binary NamedList
            // form of the response.
            solrQueryOperations.ResponseWriter = "javabin";
            ISolrHighlightingParser highlightingParser = new BinaryHighlightingParser();
            // The result parser builds each T from the returned document fields through the
            // caller's deserializer.
            ISolrResponseParser<NamedList, QueryResults<T>> resultParser = new BinaryQueryResultsParser<T>(objectDeserialize);
            IDictionary<string, ICollection<string>> optParams = new Dictionary<string, ICollection<string>>();
            // start and rows are passed on as strings without checks, and Solr parses them; start
            // "20" with rows "10" asks for the third page of ten.
            optParams.Add("start", new List<string>() { startNum });
            optParams.Add("rows", new List<string>() { pageSize });
            // Only fileid is requested, so the deserializer sees just that field for each
            // document.
            optParams.Add("fl", new List<string>() { "fileid" });
            if (serverUrl.Split(',').Length > 1)
            {
                serverUrl = serverUrl.Replace("http://", "");
                optParams.Add("shards", new List<string>() { serverUrl });
            }
            // highlight must be exactly the lowercase string "true"; any other value turns
            // highlighting off.
            if (highlight == "true")
            {
                // The hl value reuses highlight itself, which at this point can only be "true".
                List<string> highlightList = new List<string>() { highlight };
                optParams.Add("hl", highlightList);
                // flList is filled from highlightFieldList and sent as hl.fl. A null
                // highlightFieldList still throws here.
                List<string> flList = new List<string>();
                flList.AddRange(highlightFieldList);
                optParams.Add("hl.fl", flList);
                // Despite its name, this list holds the opening highlight tag, not a fragment
                // size.
                List<string> fragsizeList = new List<string>() { "<span class=\"Highlighter\">" };
                List<string> hlPostList = new List<string>() { "</span>" };
                optParams.Add("hl.simple.pre", fragsizeList);
                optParams.Add("hl.simple.post", hlPostList);
                // hl.snippets of 5 caps the snippets returned per field for each document.
                List<string> tempList = new List<string>();
                tempList.Add("5");
                optParams.Add("hl.snippets", tempList);
                List<string> _tempList = new List<string>();
                // With hl.requireFieldMatch true, a field is highlighted only where the query
                // matched in that field.
                _tempList.Add("true");
                optParams.Add("hl.requireFieldMatch", _tempList);
            }
            // searchStr goes out as q without escaping, so any Solr query syntax in it is
            // interpreted.
            ISolrQuery query = new SolrQuery(searchStr);
            // The empty collection name adds no path segment, so the request goes to the server
            // URL followed by /select.
            NamedList response = solrQueryOperations.Query("", "/select", query, optParams);
            if (highlight == "true")
            {
                // The parsed highlights map each document's unique key to its fields, and each
                // field to its list of snippets.
                IDictionary<string, IDictionary<string, IList<string>>> result = highlightingParser.Parse(response);

                // All snippets from every document and field are joined into one string with
                // "....<br/>" between them, so hlStr does not say which document a snippet came
                // from.
                foreach (KeyValuePair<string, IDictionary<string, IList<string>>> entry in result)
                {
                    foreach (KeyValuePair<string, IList<string>> var in entry.Value)
                    {
                        foreach (string v in var.Value)
                        {
                            // Snippets "a" then "b" give "a....<br/>b". Because the test is on the
                            // string being empty, an empty first snippet leaves hlStr "" and the
                            // next one is assigned with no separator.
                            if (hlStr == "")
                            {
                                hlStr = v;
                            }
                            else
                            {
                                hlStr += "....<br/>" + v;
                            }
                        }
                    }
                }
            }
            // Hits are parsed from the same response that the highlights were read from.
            return resultParser.Parse(response);
        }

        /// <summary>
        /// 检索附件内容
        /// </summary>
        /// <returns></returns>
        public QueryResults<T> Search(string serverUrl, string searchStr, string highlight, List<string> pageSize, List<string> highlightFieldList,
            IObjectDeserializer<T> objectDeserialize, bool isTag, out Dictionary<string, string> hlFileName, out Dictionary<string, string> hlFileContent,
            out Dictionary<string, string> hlFileTag)
        {
            // All three dictionaries are created before anything else, so callers always get
            // non-null, possibly empty, results.
            hlFileName = new Dictionary<string, string>();
            hlFileContent = new Dictionary<string, string>();
            hlFileTag = new Dictionary<string, string>();
            // As in the other methods, the first URL is the entry point and any further URLs
            // become shards.
            string tempUrl = serverUrl.Substring(0, serverUrl.Split(',')[0].Length);
            SolrQueryOperations<NamedList> solrQueryOperations = new SolrQueryOperations<NamedList>(new SolrQueryConnection<NamedList>() { ServerUrl = tempUrl });
            solrQueryOperations.ResponseWriter = "javabin";
            ISolrHighlightingParser highlightingParser = new BinaryHighlightingParser();
            ISolrResponseParser<NamedList, QueryResults<T>> resultParser = new BinaryQueryResultsParser<T>(objectDeserialize);
            IDictionary<string, ICollection<string>> optParams = new Dictionary<string, ICollection<string>>();
            // fileid, filename and filecontentabstract are always returned, and filetag is added
            // only when isTag is true.
            List<string> fl = new List<string>() { "fileid","filename", "filecontentabstract" };
            if(isTag)
            {
                fl.Add("filetag");
            }
            optParams.Add("fl", fl);
            // No start is sent, so results begin at the first hit and the pageSize list alone sets
            // rows.
            optParams.Add("rows", pageSize);
            if (highlight == "true")
            {
                optParams.Add("hl", new List<string>() { highlight });
                // Exactly one highlight field uses "<em>" for both the opening and the closing
                // marker. Several fields use span tags with the fast vector highlighter instead,
                // and that highlighter needs term vectors on those fields in the schema.
                // hl.snippets equals the number of fields either way.
                if (highlightFieldList.Count == 1)
                {
                    optParams.Add("hl.simple.pre", new List<string>() { "<em>" });
                    optParams.Add("hl.simple.post", new List<string>() { "<em>" });
                    optParams.Add("hl.fl", highlightFieldList);
                    optParams.Add("hl.snippets", new List<string>() { highlightFieldList.Count.ToString() });
                }
                else
                {
                    optParams.Add("hl.tag.pre", new List<string>() { "<span class=\"Highlighter\">" });
                    optParams.Add("hl.tag.post", new List<string>() { "</span>" });
                    optParams.Add("hl.fl", highlightFieldList);
                    optParams.Add("hl.snippets", new List<string>() { highlightFieldList.Count.ToString() });
                    optParams.Add("hl.requireFieldMatch", new List<string>() { "true" });
                    optParams.Add("hl.useFastVectorHighlighter", new List<string>() { "true" });
                }
            }
            // Shards are added after the highlight parameters, which has no effect because each
            // key is added only once.
            if (serverUrl.Split(',').Length > 1)
            {
                List<string> tempList = new List<string>();
                serverUrl = serverUrl.Replace("http://", "");
                tempList.Add(serverUrl);
                optParams.Add("shards", tempList);
            }
            ISolrQuery query = new SolrQuery(searchStr);
            NamedList response = solrQueryOperations.Query("", "/select", query, optParams);
            if (highlight == "true")
            {
                // The highlight map is keyed by unique key, and the loops below read only the
                // filename, filecontent and filetag fields; other fields are ignored.
                IDictionary<string, IDictionary<string, IList<string>>> result = highlightingParser.Parse(response);

                foreach (KeyValuePair<string, IDictionary<string, IList<string>>> entry in result)
                {
                    foreach (KeyValuePair<string, IList<string>> var in entry.Value)
                    {
                        // Highlights are keyed by the document's unique key. Name fragments are
                        // joined with nothing between them, and a later entry for the same key
                        // replaces an earlier one.
                        if (var.Key == "filename")
                        {
                            // The entry is set to "" before += because += on a missing key would
                            // throw KeyNotFoundException; fragments "Rep" and "ort.doc" give
                            // "Report.doc".
                            hlFileName[entry.Key] = "";
                            foreach (var v in var.Value)
                            {

                                hlFileName[entry.Key] += v;
                            }
                        } else if(var.Key=="filecontent")
                        {
                            // Content snippets "x" then "y" give "x....<br/>y", the same joining
                            // as the first Search.
                            hlFileContent[entry.Key] = "";
                            foreach (var v in var.Value)
                            {
                                if (hlFileContent[entry.Key] == "")
                                {
                                    hlFileContent[entry.Key] = v;
                                }
                                else
                                {
                                    hlFileContent[entry.Key] += "....<br/>" + v;
                                }
                            }
                        } else if(var.Key == "filetag")
                        {
                            // filetag highlights come back only when filetag is among the
                            // highlight fields.
                            hlFileTag[entry.Key] = "";
                            foreach(var v in var.Value)
                            {
                                // Tag snippets have "<em>" removed and spaces turned into commas.
                                // Closing tags are left in place, and a null or empty snippet is
                                // appended as it is.
                                string tempResult = v;
                                if(!string.IsNullOrEmpty(tempResult))
                                {
                                    // With the single-field "<em>" markers, "<em>red<em> car"
                                    // becomes "red,car". With the span tags of the multi-field
                                    // branch, removing "<em>" changes nothing and only the spaces
                                    // become commas.
                                    tempResult = tempResult.Replace("<em>", "");
                                    tempResult = tempResult.Replace(" ", ",");
                                }
                                hlFileTag[entry.Key] += tempResult;
                            }
                        }
                    }
                }
            }
            // Hits come from the same response, regardless of whether highlighting was read.
            return resultParser.Parse(response);
        }

        /// <summary>
        /// 检索全文及附件内容,供cloud使用..增加了两个<> 标记集合
        /// </summary>
        /// <param name="serverUrl"></param>
        /// <param name="searchStr"></param>
        /// <param name="highlight"></param>
        /// <param name="pageSize"></param>
        /// <param name="highlightFieldList"></param>
        /// <param name="objectDeserialize"></param>
        /// <param name="hlFileName"></param>
        /// <param name="hlFileContent"></param>
        /// <returns></returns>
        public QueryResults<T> CloudSearch(string serverUrl, string searchStr, string highlight, List<string> pageSize, List<string> highlightFieldList,
            IObjectDeserializer<T> objectDeserialize, out Dictionary<string, string> hlFileName, out Dictionary<string, string> hlFileContent)
        {
            // Both out dictionaries are created first so they are non-null even when highlighting
            // is off.
            hlFileName = new Dictionary<string, string>();
            hlFileContent = new Dictionary<string, string>();

            string tempUrl = "";
            tempUrl = string.Format("http://{0}/", tempUrl);
            SolrQueryOperations<NamedList> solrQueryOperations = new SolrQueryOperations<NamedList>(new SolrQueryConnection<NamedList>() { ServerUrl = tempUrl });
            solrQueryOperations.ResponseWriter = "javabin";
            ISolrHighlightingParser highlightingParser = new BinaryHighlightingParser();
            ISolrResponseParser<NamedList, QueryResults<T>> resultParser = new BinaryQueryResultsParser<T>(objectDeserialize);
            IDictionary<string, ICollection<string>> optParams = new Dictionary<string, ICollection<string>>();
            // The field list is fixed to three fields, with no filetag.
            optParams.Add("fl", new List<string>() { "fileid", "filename", "filecontentabstract" });
            optParams.Add("rows", pageSize);
            if (highlight == "true")
            {
                optParams.Add("hl", new List<string>() { highlight });
                optParams.Add("hl.tag.pre", new List<string>() { "<span class=\"Highlighter\">" });
                optParams.Add("hl.tag.post", new List<string>() { "</span>" });
                // The caller's field list is sent as hl.fl as it stands, whatever number of fields
                // it holds.
                optParams.Add("hl.fl", highlightFieldList);
                // Cloud highlighting always asks for at most 2 snippets per field, whatever number
                // of fields is given.
                optParams.Add("hl.snippets", new List<string>() { "2" });
                optParams.Add("hl.requireFieldMatch", new List<string>() { "true" });
                optParams.Add("hl.useFastVectorHighlighter", new List<string>() { "true" });
            }
            ISolrQuery query = new SolrQuery(searchStr);
            // Queries the "filecontent" collection through /select, with no start offset, so
            // paging comes only from rows.
            NamedList response = solrQueryOperations.Query("filecontent", "/select", query, optParams);
            if (highlight == "true")
            {
                // Only filename and filecontent highlights are collected here; snippets for any
                // other field are dropped.
                IDictionary<string, IDictionary<string, IList<string>>> result = highlightingParser.Parse(response);

                foreach (KeyValuePair<string, IDictionary<string, IList<string>>> entry in result)
                {
                    foreach (KeyValuePair<string, IList<string>> var in entry.Value)
                    {
                        if (var.Key == "filename")
                        {
                            // Resetting the entry to "" first lets += append, and a later entry
                            // for the same key replaces the earlier text.
                            hlFileName[entry.Key] = "";
                            foreach (var v in var.Value)
                            {

                                hlFileName[entry.Key] += v;
                            }
                        }
                        else if (var.Key == "filecontent")
                        {
                            hlFileContent[entry.Key] = "";
                            foreach (var v in var.Value)
                            {
                                if (hlFileContent[entry.Key] == "")
                                {
                                    hlFileContent[entry.Key] = v;
                                }
                                else
                                {
                                    hlFileContent[entry.Key] += "....<br/>" + v;
                                }
                            }
                        }
                    }
                }
            }
            // The parsed hits are returned, whether or not the two dictionaries were filled.
            return resultParser.Parse(response);
        }

        /// <summary>
        /// 检索索引集中所需字段,供文件夹检索用
        /// </summary>
        /// <param name="serverUrl"></param>
        /// <param name="searchStr"></param>
        /// <param name="flList"></param>
        /// <param name="sortList"></param>
        /// <param name="startNum"></param>
        /// <param name="pageSize"></param>
        /// <param name="qOperation"></param>
        /// <param name="objectDeserialize"></param>
        /// <returns></returns>
        public QueryResults<T> Search(string serverUrl, string searchStr, List<string> flList, List<string> sortList,
            string startNum, string pageSize, string qOperation, IObjectDeserializer<T> objectDeserialize)
        {
            // As in the other Search methods, the first comma-separated URL becomes the connection
            // target.
            string tempUrl = serverUrl.Substring(0, serverUrl.Split(',')[0].Length);
            SolrQueryOperations<NamedList> solrQueryOperations = new SolrQueryOperations<NamedList>(new SolrQueryConnection<NamedList>() { ServerUrl = tempUrl });
            solrQueryOperations.ResponseWriter = "javabin";
            ISolrResponseParser<NamedList, QueryResults<T>> resultParser = new BinaryQueryResultsParser<T>(objectDeserialize);
            IDictionary<string, ICollection<string>> optParams = new Dictionary<string, ICollection<string>>();
            optParams.Add("start", new List<string>() { startNum });
            optParams.Add("rows", new List<string>() { pageSize });
            // flList decides which stored fields come back, so the deserializer only gets those
            // fields.
            optParams.Add("fl", flList);
            // Sort is sent only when at least one clause is present, so Solr's relevance order
            // applies otherwise.
            if (sortList != null && sortList.Any())
            {
                // Each list entry is sent as its own sort value, for example "field desc".
                optParams.Add("sort", sortList);
            }
            if (serverUrl.Split(',').Length > 1)
            {
                serverUrl = serverUrl.Replace("http://", "");
                optParams.Add("shards", new List<string>() { serverUrl });
            }
            //综合查询条件
            if (!string.IsNullOrEmpty(qOperation))
            {
                // q.op sets the default operator between query terms: "AND" makes every term
                // required, and "OR" needs any one to match.
                optParams.Add("q.op", new List<string>() { qOperation });
            }
            ISolrQuery query = new SolrQuery(searchStr);
            // The empty collection name sends the query straight to the server URL plus /select.
            NamedList response = solrQueryOperations.Query("", "/select", query, optParams);
            return resultParser.Parse(response);
        }

        /// <summary>
        /// 检索索引集中所需字段,供文件夹检索用
        /// </summary>
        /// <param name="serverUrl"></param>
        /// <param name="collectionName"></param>
        /// <param name="searchStr"></param>
        /// <param name="flList"></param>
        /// <param name="sortList"></param>
        /// <param name="startNum"></param>
        /// <param name="pageSize"></param>
        /// <param name="objectDeserialize"></param>
        /// <returns></returns>
        public QueryResults<T> CloudSearch(string serverUrl, string collectionName, string searchStr, List<string> flList, List<string> sortList,
            string startNum, string pageSize, IObjectDeserializer<T> objectDeserialize)
        {
            // The host is formatted from an empty string, so serverUrl is not used here and
            // collectionName alone picks the index.
            string tempUrl = "";
            tempUrl = string.Format("http://{0}/", tempUrl);
            SolrQueryOperations<NamedList> solrQueryOperations = new SolrQueryOperations<NamedList>(new SolrQueryConnection<NamedList>() { ServerUrl = tempUrl });
            solrQueryOperations.ResponseWriter = "javabin";
            ISolrResponseParser<NamedList, QueryResults<T>> resultParser = new BinaryQueryResultsParser<T>(objectDeserialize);
            IDictionary<string, ICollection<string>> optParams = new Dictionary<string, ICollection<string>>();
            // start and rows work as in the other paged searches, for example "0" and "10" for the
            // first ten hits.
            optParams.Add("start", new List<string>() { startNum });
            optParams.Add("rows", new List<string>() { pageSize });
            // The returned fields come from flList, and sorting is added under the same non-empty
            // rule as the non-cloud Search.
            optParams.Add("fl", flList);
            if (sortList != null && sortList.Any())
            {
                optParams.Add("sort", sortList);
            }

            ISolrQuery query = new SolrQuery(searchStr);
            // collectionName becomes the path segment before /select, and no shards parameter is
            // sent.
            NamedList response = solrQueryOperations.Query(collectionName, "/select", query, optParams);
            return resultParser.Parse(response);
        }

        /// <summary>
        /// 检索索引集中所需字段，带高亮
        /// 返回检索结果和高亮结果
        /// 供全文检索使用
        /// </summary>
        /// <param name="serverUrl"></param>
        /// <param name="searchStr"></param>
        /// <param name="flList"></param>
        /// <param name="sortList"></param>
        /// <param name="startNum"></param>
        /// <param name="pageSize"></param>
        /// <param name="objectDeserialize"></param>
        /// <param name="isHig"></param>
        /// <param name="hlstrSize"></param>
        /// <param name="hlResult"></param>
        /// <returns></returns>
        public QueryResults<T> SearchFile(string serverUrl, string searchStr, List<string> flList, List<string> sortList,
            string startNum, string pageSize, IObjectDeserializer<T> objectDeserialize, bool isHig, int hlstrSize, out Dictionary<string, IDictionary<string, IList<string>>> hlResult)
        {
            string tempUrl = serverUrl.Substring(0, serverUrl.Split(',')[0].Length);
            SolrQueryOperations<NamedList> solrQueryOperations = new SolrQueryOperations<NamedList>(new SolrQueryConnection<NamedList>() { ServerUrl = tempUrl });
            solrQueryOperations.ResponseWriter = "javabin";
            ISolrResponseParser<NamedList, QueryResults<T>> resultParser = new BinaryQueryResultsParser<T>(objectDeserialize);
            IDictionary<string, ICollection<string>> optParams = new Dictionary<string, ICollection<string>>();

            // start and rows page the results, and flList chooses the fields that are deserialized
            // into T.
            optParams.Add("start", new List<string>() { startNum });
            optParams.Add("rows", new List<string>() { pageSize });
            optParams.Add("fl", flList);
            if (sortList != null && sortList.Any())
            {
                optParams.Add("sort", sortList);
            }
            if (serverUrl.Split(',').Length > 1)
            {
                serverUrl = serverUrl.Replace("http://", "");
                optParams.Add("shards", new List<string>() { serverUrl });
            }
            if (isHig)
            {
                optParams.Add("hl", new List<string>() { "true" });
                // Highlighting always covers only filecontent, whatever fields are in flList.
                var hlfl = new List<string>() { "filecontent" };
                optParams.Add("hl.fl", hlfl);
                // The <higstr> markers wrap each matched term, so callers can find the matches in
                // the snippet text.
                optParams.Add("hl.simple.pre", new List<string>() { "<higstr>" });
                optParams.Add("hl.simple.post", new List<string>() { "</higstr>" });
                // hl.fragsize sets the approximate length in characters of each content snippet,
                // marked with the custom <higstr> tags.
                optParams.Add("hl.fragsize", new List<string>() { hlstrSize.ToString() });
            }
            ISolrQuery query = new SolrQuery(searchStr);
            NamedList response = solrQueryOperations.Query("", "/select", query, optParams);
            // Hits are parsed before the highlights, and both come from the same response.
            var queryResults = resultParser.Parse(response);
            // hlResult stays null when highlighting is off, so callers must check for null. The
            // cast works only if the parser returns a Dictionary instance.
            hlResult = null;
            if (isHig)
            {
                ISolrHighlightingParser highlightingParser = new BinaryHighlightingParser();
                // Keys are document unique keys, and each inner map holds at most the filecontent
                // field with its snippets.
                hlResult = (Dictionary<string, IDictionary<string, IList<string>>>)highlightingParser.Parse(response);
            }
            // The hits are returned, and the highlights go back through hlResult.
            return queryResults;
        }

        #endregion
    }
}
