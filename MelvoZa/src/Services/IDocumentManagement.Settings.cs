namespace MelvoZa.Services
{
    public partial interface IDocumentManagement
    {
        int UpdateTeamFolderMaxSizeExceptSet(string token, long maxSize);

        int UpdatePersonFolderMaxSizeExceptSet(string token, long maxSize);

        void BackgroundOperationLogUpdate<T>(string token, string type, T oldValue, T newValue, string remark);
    }
}
