using System.Collections.Generic;
using MelvoZa.Document;

namespace MelvoZa.Services
{
    public partial interface IDocumentManagement
    {
        int GetFileTemplates(string token, out List<IFileTemplate> fileTemplates);
    }
}
