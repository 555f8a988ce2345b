/*
 * Turns Solr documents into file search results that hold only an integer id and object type 2,
 * keeping the input order. A document whose "fileid" value is null or not a parseable integer is
 * skipped instead of failing the list.
 */
using System;
using System.Collections.Generic;
using EasyNet.Solr;
using EasyNet.Solr.Commons;

namespace MelvoZa.Search
{
    public class EDoc2FileSearchResultDeserialize : IObjectDeserializer<IEdoc2SearchResult>
    {
        public IEnumerable<IEdoc2SearchResult> Deserialize(SolrDocumentList result)
        {
            List<IEdoc2SearchResult> iE2SrList = new List<IEdoc2SearchResult>();

            foreach (SolrDocument sdoc in result)
            {
                int iid;
                if (Int32.TryParse((string)sdoc["fileid"], out iid))
                {
                    Edoc2SearchResult eSr = new Edoc2SearchResult();
                    eSr.ObjId = iid;
                    // Type 2 marks a file, as in FileContentObjectDeserialize; the folder
                    // deserializer uses 1.
                    eSr.ObjType = 2;
                    iE2SrList.Add(eSr);
                }
            }

            return iE2SrList;
        }
    }
}
