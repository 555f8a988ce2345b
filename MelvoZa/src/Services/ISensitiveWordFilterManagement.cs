using System.Collections.Generic;
using MelvoZa.WebCommon;

namespace MelvoZa.Services
{
    /// <summary>
    /// The sensitive-word entries of the filter.
    /// </summary>
    public interface ISensitiveWordFilterManagement
    {
        IList<SensitiveWordInfo> GetKeywordList();

        bool ExistsSameWord(string keywordStr, int excludedId);

        void AddKeyword(SensitiveWordInfo info);

        void EditKeyword(SensitiveWordInfo info);

        void DeleteKeyword(int id);
    }
}
