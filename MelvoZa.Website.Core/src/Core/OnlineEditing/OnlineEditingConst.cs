/*
 * Collects the WOPI protocol's HTTP header names as string constants, so code that reads requests
 * and code that writes responses share one spelling. Lock-related names carry the current lock id,
 * the previous lock id and the reason a lock request failed.
 */
namespace MelvoZa.Website.Core.OnlineEditing
{
    /// <summary>
    /// 微软第三方中间件协议常量定义类，用于解决微软office在线编辑过程中与edoc2中间件之间的协议交互处理
    /// </summary>
    public class OnlineEditingConst
    {
        /// <summary>
        /// Names the header whose value tells which operation a WOPI POST request performs, such as
        /// LOCK or UNLOCK.
        /// </summary>
        public const string WopiOverride = "X-WOPI-Override";
        public const string WopiLock = "X-WOPI-Lock";
        /// <summary>
        /// Holds the previous lock id when a request replaces one lock with another.
        /// </summary>
        public const string WopiOldLock = "X-WOPI-OldLock";
        public const string WopiLockFailureReason = "X-WOPI-LockFailureReason";
        public const string WopiLockedByOtherInterface = "X-WOPI-LockedByOtherInterface";
        public const string WopiSuggestedTarget = "X-WOPI-SuggestedTarget";
        public const string WopiRelativeTarget = "X-WOPI-RelativeTarget";
        public const string WopiOverwriteRelativeTarget = "X-WOPI-OverwriteRelativeTarget";
        public const string WopiCorrelationId = "X-WOPI-CorrelationID";
        public const string WopiMaxExpectedSize = "X-WOPI-MaxExpectedSize";
        public const string WopiSrc = "X-WOPI-WopiSrc";
        public const string WopiEcosystemOperation = "X-WOPI-EcosystemOperation";
    }
}
