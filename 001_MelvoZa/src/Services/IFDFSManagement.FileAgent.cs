using MelvoZa.FDFS;

namespace MelvoZa.Services
{
    public partial interface IFDFSManagement
    {
        FileAgentOperateData GetFileAgentOperateData_FA(FileAgentOperateParameter parameter);
    }
}
