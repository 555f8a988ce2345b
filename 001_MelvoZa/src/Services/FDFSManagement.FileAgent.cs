using System;
using MelvoZa.FDFS;

namespace MelvoZa.Services
{
    public partial class FDFSManagement
    {
        public FileAgentOperateData GetFileAgentOperateData_FA(FileAgentOperateParameter parameter)
        {
            throw new NotImplementedException();
        }
    }
}
