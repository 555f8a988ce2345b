using Microsoft.AspNetCore.Http;

namespace Code_Expand
{
    /// <summary>
    /// The current request's context, for code that has no controller at hand.
    /// </summary>
    public static class HttpContext
    {
        private static IHttpContextAccessor _accessor;

        /// <summary>
        /// The context of the request this code runs in (null outside a request).
        /// </summary>
        public static Microsoft.AspNetCore.Http.HttpContext Current
        {
            get { return _accessor == null ? null : _accessor.HttpContext; }
        }

        /// <summary>
        /// Keeps the accessor that Current reads (set by UseStaticHttpContext).
        /// </summary>
        internal static void Configure(IHttpContextAccessor accessor)
        {
            _accessor = accessor;
        }
    }
}
