using System;
using MelvoZa.Document;

namespace MelvoZa.Services
{
    public partial class EDoc2FileManagement
    {
        public int getAttachByAttachId(int attachId, out IEDoc2FileAttach attach)
        {
            throw new NotImplementedException();
        }
    }
}
