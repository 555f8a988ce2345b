using System.Collections.Generic;
using MelvoZa.Document;

namespace MelvoZa.Services
{
    public partial interface IDocumentManagement
    {
        /// <summary>
        /// Records an uploaded navigation icon; 1201 when one of that name exists, else 0.
        /// </summary>
        int CreateNavIconType(string token, string iconTypeName);

        int GetNavIconTypes(string token, out List<INavIconType> iconTypes);

        int DeleteNavIconType(string token, string iconTypeName);
    }
}
