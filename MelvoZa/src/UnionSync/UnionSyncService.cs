using System;
using System.IO;
using System.Threading.Tasks;

namespace MelvoZa.UnionSync
{
    /// <summary>
    /// Takes in the files that a union sync plan of another server puts into a folder of this one: whole, or in parts
    /// gathered in a temporary file until the last.
    /// </summary>
    public class UnionSyncService
    {
        private readonly IEDoc2Instance instance;

        private UnionSyncService(IEDoc2Instance instance)
        {
            this.instance = instance;
        }

        public static UnionSyncService ServiceInstance(IEDoc2Instance instance)
        {
            return new UnionSyncService(instance);
        }

        public async Task PutObject(UnionPutObjectRequest request, Func<Action<byte[]>, Task> uploadData)
        {
            byte[] content = null;
            await uploadData(data => content = data);
            CreateFile(request, new MemoryStream(content));
        }

        public async Task UploadParkObject(UnionUploadPartObjectRequest request, Func<Action<byte[]>, Task> uploadData)
        {
            string partsPath = Path.Combine(Path.GetTempPath(), "union-" + Path.GetFileName(request.UploadId));
            await uploadData(data =>
            {
                using (var parts = new FileStream(partsPath, request.IsFirstPart ? FileMode.Create : FileMode.Append))
                {
                    parts.Write(data, 0, data.Length);
                }
            });
            if (request.IsLastPart)
            {
                CreateFile(request, new FileStream(partsPath, FileMode.Open, FileAccess.Read, FileShare.None, 4096, FileOptions.DeleteOnClose));
            }
        }

        private void CreateFile(UnionPutObjectRequest request, Stream content)
        {
            if (instance.ImportSyncManagement.ImportFile(request.Token, request.FolderId, request.FileName, content.Length, content, out string error) == 0)
            {
                throw new UnionException(1, error);
            }
        }
    }
}
