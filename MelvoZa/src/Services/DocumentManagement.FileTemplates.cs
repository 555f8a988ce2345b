using System.Collections.Generic;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MelvoZa.Document;
using Newtonsoft.Json;

namespace MelvoZa.Services
{
    /// <summary>
    /// File templates (table DmsFileTemplate): a file of the store becomes one when its code rules are set.
    /// </summary>
    public partial class DocumentManagement
    {
        public int GetFileTemplates(string token, out List<IFileTemplate> fileTemplates)
        {
            return FileTemplates(token, t => true, out fileTemplates);
        }

        /// <summary>
        /// The templates whose name holds the text.
        /// </summary>
        public int SearchFileTemplates(string token, string templateName, out List<IFileTemplate> fileTemplates)
        {
            return FileTemplates(token, t => t.TemplateName.Contains(templateName), out fileTemplates);
        }

        public int DeleteFileTemplate(string token, string templateName)
        {
            int result = CheckToken(token);
            List<DmsFileTemplateDataEntity> templates = _instance.DataProviderManager.DmsFileTemplateDataProvider.Query(t => t.TemplateName == templateName).ToList();
            if (result == (int)EDocErrorCode.Success && templates.Count == 0)
            {
                return EDoc2WebCode.DS_FileNotFound;
            }
            templates.ForEach(t => _instance.DataProviderManager.DmsFileTemplateDataProvider.Delete(t));
            return result;
        }

        /// <summary>
        /// The code rules of the file's template, as set (a JSON list), and read into a list; empty when it has none.
        /// </summary>
        public int GetFileTempCodeGenRulesById(string token, int fileId, out string strCodeRules, out List<Dictionary<string, object>> codeRules)
        {
            strCodeRules = null;
            codeRules = new List<Dictionary<string, object>>();
            int result = GetFileById(token, fileId, out IEDoc2File file);
            DmsFileTemplateDataEntity template = _instance.DataProviderManager.DmsFileTemplateDataProvider.SelectFirstOrDefault(t => t.FileId == fileId);
            if (result == (int)EDocErrorCode.Success && !string.IsNullOrEmpty(template?.TempCodeRules))
            {
                strCodeRules = template.TempCodeRules;
                codeRules = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(strCodeRules);
            }
            return result;
        }

        /// <summary>
        /// Sets the code rules (a JSON list) of the file's template; the file becomes a template of its name.
        /// </summary>
        public int SetFileTemplateCodeGenRules(string token, int fileId, string tempCodeGenRules)
        {
            int result = GetFileById(token, fileId, out IEDoc2File file);
            if (result != (int)EDocErrorCode.Success)
            {
                return result;
            }
            DmsFileTemplateDataEntity template = _instance.DataProviderManager.DmsFileTemplateDataProvider.SelectFirstOrDefault(t => t.FileId == fileId)
                ?? new DmsFileTemplateDataEntity { FileId = fileId, TemplateName = file.FileName, FileName = file.FileName };
            template.TempCodeRules = tempCodeGenRules;
            if (template.Id == 0)
            {
                _instance.DataProviderManager.DmsFileTemplateDataProvider.Insert(template);
            }
            else
            {
                _instance.DataProviderManager.DmsFileTemplateDataProvider.Update(template);
            }
            return result;
        }

        /// <summary>
        /// The current version of the template whose file is of the type ("docx"), system templates first
        /// (DS_FileNotFound when there is none).
        /// </summary>
        public int GetTemplateFileVer(string fileType, ref IEDoc2FileVer fileVer)
        {
            string extension = "." + (fileType ?? string.Empty).TrimStart('.');
            DmsFileDataEntity file = _instance.DataProviderManager.DmsFileTemplateDataProvider.Select().OrderByDescending(t => t.IsSystem).Select(t => GetFileEntity(t.FileId))
                .FirstOrDefault(f => f != null && string.Equals(f.FileExtName, extension, System.StringComparison.OrdinalIgnoreCase));
            return file == null ? EDoc2WebCode.DS_FileNotFound : GetFileVerById(file.FileCurVerId, out fileVer);
        }

        /// <summary>
        /// Creates the file that is made from the template in the folder, as CreateFile creates an uploaded one (its
        /// security level: overlayStrategy); the caller gives its version the template's stored content.
        /// </summary>
        public int CreateFileFormTemplate(int regionId, string token, int folderId, int templateFileId, string codeFuncPara, string fileName, string fileRemark, string fileCode, string fileExtName, string contentType, int overlayStrategy, long fileSize, bool isSecurity, ref IEDoc2File file)
        {
            return CreateFile(regionId, token, folderId, fileName, fileRemark, fileCode, fileExtName, contentType, overlayStrategy, fileSize, isSecurity, null, null, out file);
        }

        /// <summary>
        /// The code that the template's code rules give a file made from it: the parts of its rules, in order
        /// (empty for a template without rules).
        /// </summary>
        public int GetFileTempCodeGenValue(string token, int templateFileId, int fileId, string fileName, string codeFuncPara, out string codeValue)
        {
            int result = GetFileTempCodeGenRulesById(token, templateFileId, out string strCodeRules, out List<Dictionary<string, object>> codeRules);
            codeValue = string.Concat(codeRules.Select(rule => rule.TryGetValue("part", out object part) ? System.Convert.ToString(part) : string.Empty));
            return result;
        }

        private int FileTemplates(string token, System.Linq.Expressions.Expression<System.Func<DmsFileTemplateDataEntity, bool>> which, out List<IFileTemplate> fileTemplates)
        {
            fileTemplates = null;
            int result = CheckToken(token);
            if (result == (int)EDocErrorCode.Success)
            {
                fileTemplates = _instance.DataProviderManager.DmsFileTemplateDataProvider.Query(which).OrderBy(t => t.TemplateName)
                    .Select(t => new IFileTemplate { TemplateName = t.TemplateName, FileName = t.FileName, IsSystem = t.IsSystem, TempCodeRules = t.TempCodeRules, CfgXml = t.CfgXml }).ToList();
            }
            return result;
        }
    }
}
