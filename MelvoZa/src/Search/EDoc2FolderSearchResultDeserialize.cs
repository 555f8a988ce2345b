/*
 * Turns Solr documents into folder search results, one per document and in order, each holding the
 * "folderid" value as an integer and object type 1.
 */
using System;
using System.Collections.Generic;
using EasyNet.Solr;
using EasyNet.Solr.Commons;

namespace MelvoZa.Search
{
    class EDoc2FolderSearchResultDeserialize : IObjectDeserializer<IEdoc2SearchResult>
    {
        public IEnumerable<IEdoc2SearchResult> Deserialize(SolrDocumentList result)
        {
            List<IEdoc2SearchResult> iE2SrList = new List<IEdoc2SearchResult>();

            foreach (SolrDocument sdoc in result)
            {
                Edoc2SearchResult eSr = new Edoc2SearchResult();
                // Convert.ToInt32 turns a null value into 0 and throws on non-numeric text, so one
                // bad document ends the whole call.
                eSr.ObjId = Convert.ToInt32(sdoc["folderid"]);
                eSr.ObjType = 1;
                iE2SrList.Add(eSr);
            }

            return iE2SrList;
        }
    }
}
