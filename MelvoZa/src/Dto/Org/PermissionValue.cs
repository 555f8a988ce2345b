namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// What a member may do on an organisation object: the bits of an administrator right that the permission
    /// dialog stores on a department (those of FunctionPermission); ModifyAuth is all of them.
    /// </summary>
    public enum PermissionValue : long
    {
        None = 0,
        ModifyAuth = FunctionPermission.Authorized | FunctionPermission.Basic | FunctionPermission.Use
    }
}
