using System;

namespace MelvoZa.AppService.Attr
{
    /// <summary>
    /// The system version since which a method of an application service is offered.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class VersionAttribute : Attribute
    {
        public VersionAttribute(string version)
        {
            Version = version;
        }

        public string Version { get; }
    }
}
