using System.Collections.Generic;
using MelvoZa.Document;

namespace MelvoZa.Services
{
    public partial interface IDocumentManagement
    {
        int GetFileTemplates(string token, out List<IFileTemplate> fileTemplates);

        int SearchFileTemplates(string token, string templateName, out List<IFileTemplate> fileTemplates);

        int DeleteFileTemplate(string token, string templateName);

        int GetFileTempCodeGenRulesById(string token, int fileId, out string strCodeRules, out List<Dictionary<string, object>> codeRules);

        int SetFileTemplateCodeGenRules(string token, int fileId, string tempCodeGenRules);
    }
}
