using System;
using System.Collections.Generic;
using MelvoZa.Document;

namespace MelvoZa.Services
{
    public partial class DocumentManagement
    {
        public int GetFileTemplates(string token, out List<IFileTemplate> fileTemplates)
        {
            throw new NotImplementedException();
        }
    }
}
