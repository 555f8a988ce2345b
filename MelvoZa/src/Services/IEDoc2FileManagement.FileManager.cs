using System.Collections.Generic;
using MelvoZa.Api.Document;

namespace MelvoZa.Services
{
    public partial interface IEDoc2FileManagement
    {
        int SetFileStateEdit(string token, int fileVerId);

        int GetFileExtractContents(int regionId, int limit, int extractType, int timeOut, out List<EDoc2ContentExtractInfo> extractInfos);

        int GetFileExtractContent(int fileVerId, out EDoc2ContentExtractInfo extractInfo);

        int UpdateContentExtractTask(List<EDoc2ContentExtractInfo> extractInfos);

        int DeleteFileExtractContents(List<int> ids);

        int ResetFileExtractContents(out int count);

        int ResetFileExtractContentsByTimeOut(out int count);
    }
}
