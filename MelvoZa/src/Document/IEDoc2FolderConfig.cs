using System.Collections.Generic;

namespace MelvoZa.Document
{
    /// <summary>
    /// The configuration of a folder (its settings as XML) as the client reads it: {folderId, xmlCfg}.
    /// </summary>
    public class IEDoc2FolderConfig
    {
        public int FolderId { get; set; }

        public string XmlCfg { get; set; }

        public Dictionary<string, object> DicFolderCfg
        {
            get { return new Dictionary<string, object> { { "folderId", FolderId }, { "xmlCfg", XmlCfg } }; }
        }
    }
}
