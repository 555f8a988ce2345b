using System.Collections.Generic;
using System.Linq;
using MelvoZa.Document;

namespace MelvoZa.Website.WebControls
{
    public partial class WebClient
    {
        /// <summary>
        /// The rule that numbers the files of the folder: the configuration (SetFolderCfg) of the folder, or of the
        /// nearest folder above it that has one; null for none.
        /// </summary>
        private object GetFolderCodeRule(int folderId)
        {
            WebsiteUtility.Instance.DocumentManagement.GetFolderById(folderId, out IEDoc2Folder folder);
            var configs = new List<IEDoc2FolderConfig>();
            WebsiteUtility.Instance.EDoc2FolderManagement.GetFolderConfig(folder?.FolderPath, ref configs);
            return configs.LastOrDefault()?.XmlCfg;
        }
    }
}
