using System;

namespace MelvoZa.Services
{
    public partial interface IDocumentManagement
    {
        /// <summary>
        /// Records a custom file icon type, modified at that time; 1201 when one of that name exists (its time is
        /// updated), else 0.
        /// </summary>
        int CreateIconType(string token, string iconTypeName, DateTime modifiedTime);

        int DeleteIconType(string token, string iconTypeName);
    }
}
