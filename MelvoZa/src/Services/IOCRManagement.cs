using System.Collections.Generic;
using MelvoZa.MetaData;
using MelvoZa.OCR;

namespace MelvoZa.Services
{
    /// <summary>
    /// The OCR types and their configurations, the folders' OCR strategies and the OCR tasks.
    /// </summary>
    public interface IOCRManagement
    {
        int AddType(EDoc2OCRType type);

        int EditType(string token, EDoc2OCRType type);

        int SaveConfig(EDoc2OCRType type);

        int RemoveType(string token, int typeId);

        int GetType(int typeId, out EDoc2OCRType type);

        int OutTypeContent(int typeId, out EDoc2OCRType type);

        int GetTypeList(int state, out List<EDoc2OCRType> types);

        int GetTypeConfig(int typeId, out List<EDoc2OCRTypeConfig> config, out List<Edoc2OCRImageConfigOutModel> imageConfig);

        int AddStrategy(EDoc2OCRStrategy strategy);

        int EditStrategy(string token, EDoc2OCRStrategy strategy);

        int RemoveStrategy(string token, int strategyId);

        int GetStrategy(int folderId, out EDoc2OCRStrategy strategy);

        int GetStrategyList(int state, int newState, ref int total, out List<EDoc2OCRStrategy> strategies);

        int AddTask(EDoc2OCRTask task);

        int EditTask(string token, EDoc2OCRTask task);

        int UpdateStatusByIds(string token, EDoc2OCRTaskDiscernModel model);

        int UpdateCheckState(string token, EDoc2OCRTaskVerifiedModel model);

        int RemoveTask(string token, string ids);

        int GetTaskList(string token, EDoc2OCRTaskSearchModel search, out List<EDoc2OCRTaskOutModel> tasks, out int count);

        int GetTaskTotalCount(string token, int type, out EDoc2OCRTaskCountOutModel counts);

        EDoc2OCRTask GetTask(EDoc2OCRTaskSearchForContentModel search);

        List<IEDoc2MetaType> GetMetaList(bool allRanges);
    }
}
