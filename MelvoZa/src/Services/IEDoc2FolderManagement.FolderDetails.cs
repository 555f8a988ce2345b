using System.Collections.Generic;
using MelvoZa.Document;

namespace MelvoZa.Services
{
    public partial interface IEDoc2FolderManagement
    {
        int GetFolderConfig(string folderPath, ref List<IEDoc2FolderConfig> folderConfigs);

        int SetFolderConfig(string token, int folderId, string xmlCfg);

        int SetFolderArchiveCondition(string token, int folderId, string conditionXml);
    }
}
