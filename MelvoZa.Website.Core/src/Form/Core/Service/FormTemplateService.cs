using MelvoZa.Form.Data;
using System;
using System.Collections.Generic;

namespace MelvoZa.Form.Core.Service
{
    /// <summary>
    /// The data service of the form templates: the template files of a folder and their description for the client.
    /// </summary>
    public class FormTemplateService
    {
        public List<TemplateFileData> SelectoneFileInfo(string folderId)
        {
            throw new NotImplementedException();
        }

        public List<Dictionary<string, object>> TempalteDataTrans(List<TemplateFileData> templateFileList, string origin, string moduleType)
        {
            throw new NotImplementedException();
        }
    }
}
