/*
 * Base result shape and small typed wrappers. ResultInfo holds a numeric code and message, and the
 * other result models in these folders extend it. IntResultInfo, IntResultInfoNew and
 * StringResultInfo each add a Content value. ResultString, ResultBool and ResultInt do not derive
 * from ResultInfo. They use public fields Result and ResultValue and are marked Serializable.
 */
namespace MelvoZa.Website.Core.Model.VDriveModels
{
    public class IntResultInfo : ResultInfo
    {
        public int Content { get; set; }
    }

    public class IntResultInfoNew : ResultInfo
    {
        public int Content { get; set; }

        public int Id { get; set; }

        public int Type { get; set; }
    }

    public class ResultInfo
    {
        public int ResultCode { get; set; }

        public string Message { get; set; }
    }

    [System.Serializable]
    public class ResultString
    {
        /// <summary>
        ///     请求结果
        /// </summary>
        public int Result;

        /// <summary>
        ///     返回值
        /// </summary>
        public string ResultValue;
    }

    [System.Serializable]
    public class ResultBool
    {
        /// <summary>
        ///     请求结果
        /// </summary>
        public int Result;

        /// <summary>
        ///     返回值
        /// </summary>
        public bool ResultValue;
    }

    [System.Serializable]
    public class ResultInt
    {
        /// <summary>
        ///     请求结果
        /// </summary>
        public int Result;

        /// <summary>
        ///     返回值
        /// </summary>
        public int ResultValue;
    }

    public class StringResultInfo : ResultInfo
    {
        public string Content { get; set; }
    }
}
