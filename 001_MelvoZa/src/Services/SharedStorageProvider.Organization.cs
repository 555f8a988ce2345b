using System;

namespace MelvoZa.Services
{
    public partial class SharedStorageProvider
    {
        public void DeleteFile(string path, long ticks, bool isCache)
        {
            throw new NotImplementedException();
        }
    }
}
