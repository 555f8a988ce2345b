using System;
using MelvoZa.Services;

namespace MelvoZa
{
    /// <summary>
    /// The managements of folder security strategies, custom operations and security entries, made on first use.
    /// </summary>
    public partial class EDoc2Instance
    {
        private ISecurityManagement securityManagement;
        private IWorkFlowManagement workFlowManagement;
        private ICustomEventManagement customEventManagement;
        private IPermissionManagement permissionManagement;

        public ISecurityManagement SecurityManagement
        {
            get { return securityManagement ?? (securityManagement = Create<SecurityManagement>()); }
        }

        public IWorkFlowManagement WorkFlowManagement
        {
            get { return workFlowManagement ?? (workFlowManagement = Create<WorkFlowManagement>()); }
        }

        public ICustomEventManagement CustomEventManagement
        {
            get { return customEventManagement ?? (customEventManagement = Create<CustomEventManagement>()); }
        }

        public IPermissionManagement PermissionManagement
        {
            get { return permissionManagement ?? (permissionManagement = Create<PermissionManagement>()); }
        }
    }
}
