using System.Collections.Generic;
using MelvoZa.Security;

namespace MelvoZa.Services
{
    public partial interface ISecurityManagement
    {
        int SetFolderQySecurityStrategy(string token, FolderQySecurityStrategy strategy);

        int SetQyCondition(string token, SecQyCondition condition);

        int GetQyCondition(string token, int folderId, out List<SecQyCondition> conditions);

        int DeleteQyConditionByFolderId(string token, int folderId);

        int DeleteQyConditionById(string token, int conditionId);
    }
}
