using System;
using System.IO;
using MelvoZa.Package.Log;
using MelvoZa.Storage;

namespace MelvoZa.Services
{
    public partial class StorageManagement : EDoc2ServiceBase, IStorageManagement, IEDoc2StorageServerManagement, IBaseManagement
    {
        /// <summary>
        /// Makes the instance's folder of file templates, where the website looks for each template's file
        /// ("~/FileTemplates/&lt;instance name&gt;" under the program's folder).
        /// </summary>
        public void InitTempFile()
        {
            string templateFolder = Path.Combine(AppContext.BaseDirectory, "~/FileTemplates/" + _instance.Name);
            Directory.CreateDirectory(templateFolder);
            LogManager.Info("InitTempFile", templateFolder);
        }
    }
}
