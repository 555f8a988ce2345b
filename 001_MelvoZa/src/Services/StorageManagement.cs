using System;
using System.IO;
using MelvoZa.Package.Log;
using MelvoZa.Storage;

namespace MelvoZa.Services
{
    public class StorageManagement : EDoc2ServiceBase, IStorageManagement, IBaseManagement
    {
        public int GetStorageDirectory(int dirId, out IEDoc2StorageDirectory storageDirectory)
        {
            throw new NotImplementedException();
        }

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
