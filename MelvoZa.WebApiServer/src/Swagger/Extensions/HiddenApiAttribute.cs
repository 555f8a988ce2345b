using System;

namespace MelvoZa.Swagger.Extensions
{
    /// <summary>
    /// Keeps the controller or action out of the Swagger documents (removed by HiddenApiFilter).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class HiddenApiAttribute : Attribute
    {
    }
}
