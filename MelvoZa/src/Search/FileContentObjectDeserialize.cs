/*
 * Turns Solr documents into file results with id, name, optional tag and a content excerpt, one
 * per document in order, all typed 2. The tag is read only when the instance was built with isTag
 * true and the document has a "filetag" key. An excerpt with non-whitespace text gets "..."
 * appended, blank text becomes an empty string, and a null field leaves ObjContent unset. Any
 * exception while reading the tag or the excerpt sets ObjContent to empty and still keeps the
 * document.
 */
using System;
using System.Collections.Generic;
using EasyNet.Solr;
using EasyNet.Solr.Commons;

namespace MelvoZa.Search
{
    public class FileContentObjectDeserialize : IObjectDeserializer<IEdoc2SearchResult>
    {
        private bool isTag = false;
        public FileContentObjectDeserialize()
        { 
        
        }
        public FileContentObjectDeserialize(bool isTag)
        {
            this.isTag = isTag;
        }

        public IEnumerable<IEdoc2SearchResult> Deserialize(SolrDocumentList result)
        {
            List<IEdoc2SearchResult> iE2SrList = new List<IEdoc2SearchResult>();

            foreach (SolrDocument sdoc in result)
            {
                Edoc2SearchResult eSr = new Edoc2SearchResult();
                // Id and name are read outside the try, so a non-numeric fileid throws out of the
                // whole call.
                eSr.ObjId = Convert.ToInt32(sdoc["fileid"]);
                eSr.ObjName = Convert.ToString(sdoc["filename"]);
                    try
                    {
                        if (isTag && sdoc.ContainsKey("filetag"))
                        {
                            eSr.ObjTag = Convert.ToString(sdoc["filetag"]);
                        }
                        if (sdoc["filecontentabstract"] != null)
                        {
                            if (!string.IsNullOrEmpty(Convert.ToString(sdoc["filecontentabstract"])))
                            {
                                if (!string.IsNullOrEmpty(Convert.ToString(sdoc["filecontentabstract"]).Trim()))
                                {
                                    eSr.ObjContent = Convert.ToString(sdoc["filecontentabstract"]) + "...";
                                }
                                else
                                {
                                    eSr.ObjContent = "";
                                }

                            }
                            else
                            {
                                eSr.ObjContent = "";
                            }
                        }
                    }
                    catch (Exception)
                    {
                        eSr.ObjContent = "";
                    }
                eSr.ObjType = 2;
                iE2SrList.Add(eSr);
            }

            return iE2SrList;
        }
    }
}
