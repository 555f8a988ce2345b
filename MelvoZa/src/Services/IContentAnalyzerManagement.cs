using System.Collections.Generic;
using MelvoZa.Document;

namespace MelvoZa.Services
{
    /// <summary>
    /// The content analyzers of folders and the content-analysis states of files.
    /// </summary>
    public interface IContentAnalyzerManagement
    {
        int GetFolderAnalyzerByFolderId(string token, int folderId, out List<EDoc2FolderAnalyzer> analyzers);

        int InsertFolderAnalyzerByAnalyzerId(string token, EDoc2FolderAnalyzer analyzer);

        int DeleteFolderAnalyzerByAnalyzerId(string token, int analyzerId);

        int ChangeFolderAnalyzerByAnalyzerId(string token, EDoc2FolderAnalyzer analyzer);

        int GetCAnalyzerStateList(string token, int state, int pageNum, int pageSize, out int totalCount, out List<IEDoc2File> files);

        int ChangeCAnalyzerState(string token, int fileId);

        int ChangeCAnalyzerStateAll(string token);
    }
}
