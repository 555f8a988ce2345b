using System.Collections.Generic;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MelvoZa.Document;

namespace MelvoZa.Services
{
    /// <summary>
    /// The configuration and archive condition of folders (table DmsFolderConfig).
    /// </summary>
    public partial class EDoc2FolderManagement
    {
        /// <summary>
        /// The configurations of the folders of the path (ids joined by '\'), from the top, of those that have one.
        /// </summary>
        public int GetFolderConfig(string folderPath, ref List<IEDoc2FolderConfig> folderConfigs)
        {
            foreach (string id in (folderPath ?? string.Empty).Split('\\'))
            {
                DmsFolderConfigDataEntity config = int.TryParse(id, out int folderId) ? _instance.DataProviderManager.DmsFolderConfigDataProvider.SelectByPrimaryKeys(folderId) : null;
                if (config != null && config.CfgXml != null)
                {
                    folderConfigs.Add(new IEDoc2FolderConfig { FolderId = folderId, XmlCfg = config.CfgXml });
                }
            }
            return (int)EDocErrorCode.Success;
        }

        public int SetFolderConfig(string token, int folderId, string xmlCfg)
        {
            return SaveFolderConfig(folderId, c => c.CfgXml = xmlCfg);
        }

        public int SetFolderArchiveCondition(string token, int folderId, string conditionXml)
        {
            return SaveFolderConfig(folderId, c => c.ArchiveConditionXml = conditionXml);
        }

        private int SaveFolderConfig(int folderId, System.Action<DmsFolderConfigDataEntity> set)
        {
            var provider = _instance.DataProviderManager.DmsFolderConfigDataProvider;
            DmsFolderConfigDataEntity config = provider.SelectByPrimaryKeys(folderId);
            if (config == null)
            {
                config = new DmsFolderConfigDataEntity { FolderId = folderId };
                set(config);
                provider.Insert(config);
            }
            else
            {
                set(config);
                provider.Update(config);
            }
            return (int)EDocErrorCode.Success;
        }
    }
}
