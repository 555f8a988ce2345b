using MelvoZa.Services;

namespace MelvoZa
{
    public partial interface IEDoc2Instance
    {
        ISecurityManagement SecurityManagement { get; }

        IWorkFlowManagement WorkFlowManagement { get; }

        ICustomEventManagement CustomEventManagement { get; }

        IPermissionManagement PermissionManagement { get; }
    }
}
