using System;

namespace MelvoZa.MetaData
{
    /// <summary>
    /// Reads metadata records through the form engine.
    /// </summary>
    public static class FormApi
    {
        public static MetaTypeModel GetMetaTypeRecordData(string metaTypeId, string metaRecordId, string token = "")
        {
            throw new NotImplementedException();
        }
    }
}
