using System;
using System.Collections.Generic;

namespace MelvoZa.AppService.Core.Common
{
    /// <summary>
    /// Files as the version pages show them.
    /// </summary>
    public static class FileUtils
    {
        public static Dictionary<string, object> MapEdoc2File2DictForFileVersion(string token, int fileId)
        {
            throw new NotImplementedException();
        }
    }
}
