using System;

namespace MelvoZa.Website.WebControls
{
    /// <summary>
    /// Marks a handler with the instance permission it asks for (the code names it by an encoded key).
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class InstancePrmissionAttribute : Attribute
    {
        public InstancePrmissionAttribute(string permissionKey, bool adminOnly = false)
        {
            PermissionKey = permissionKey;
            AdminOnly = adminOnly;
        }

        public string PermissionKey { get; }

        public bool AdminOnly { get; }
    }

    /// <summary>
    /// Marks a handler with the function permission it asks for (the code names it by an encoded key).
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class FunctionPrmissionAttribute : Attribute
    {
        public FunctionPrmissionAttribute(string permissionKey)
        {
            PermissionKey = permissionKey;
        }

        public string PermissionKey { get; }
    }
}
